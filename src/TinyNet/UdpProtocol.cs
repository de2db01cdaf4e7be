/*
 * Start opens one IPv4 socket and, when it is bound, a thread that copies each datagram and its
 * sender into mIn. ReceivePacket hands them out one at a time in arrival order. The thread runs
 * only while mSocket still refers to the socket it was started with. Stop, or a new Start, which
 * calls Stop, ends the thread by replacing the field and closing the socket.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;

namespace TinyNet
{
    /// <summary>
    /// A UDP socket receiving on a background thread into mIn. Start(port): 0 sends only, a negative
    /// port listens on a free port, otherwise on that port. Address is where Send targets go.
    /// </summary>
    public class UdpProtocol
    {
        public const int DiagramHead = BufferConst.Head2;

        public IPEndPoint Address;

        protected int mPort = 0;
        protected Queue<Datagram> mIn = new Queue<Datagram>();

        Socket mSocket;
        volatile bool mPaused;

        public bool Start(int port)
        {
            Stop();
            Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            try
            {
                if (port != 0)
                {
                    // A negative port binds 0 so the system picks a free one, and mPort is read
                    // back from the bound endpoint.
                    socket.Bind(new IPEndPoint(IPAddress.Any, port < 0 ? 0 : port));
                    mPort = ((IPEndPoint)socket.LocalEndPoint).Port;
                }
            }
            catch (SocketException e)
            {
                Debug.LogError("UdpProtocol.Start(" + port + "): " + e.Message);
                socket.Close();
                mPort = 0;
                return false;
            }
            mSocket = socket;
            mPaused = false;
            // Port 0 skips Bind, so no receive thread runs; SendTo later binds the socket to a
            // system-chosen port implicitly.
            if (mPort != 0)
            {
                Thread t = new Thread(() => ReceiveThread(socket));
                t.IsBackground = true;
                t.Name = "UdpReceive " + mPort;
                t.Start();
            }
            return true;
        }

        public void Stop()
        {
            Socket socket = mSocket;
            // Cleared before closing, so the receive thread's mSocket check fails and the thread
            // exits.
            mSocket = null;
            mPort = 0;
            if (socket != null)
            {
                socket.Close();
            }
            lock (mIn) mIn.Clear();
        }

        /// <summary>
        /// Datagrams arriving while paused are dropped.
        /// </summary>
        public void PauseReceive()
        {
            mPaused = true;
        }

        public void ResumeReceive()
        {
            mPaused = false;
        }

        void ReceiveThread(Socket socket)
        {
            // 65536 bytes holds any UDP payload, so no datagram is truncated.
            byte[] temp = new byte[65536];
            EndPoint remote = new IPEndPoint(IPAddress.Any, 0);
            while (mSocket == socket)
            {
                int n;
                try
                {
                    // A socket error moves on to the next try; if closing surfaces as a
                    // SocketException rather than an ObjectDisposedException, the loop test ends
                    // the thread.
                    n = socket.ReceiveFrom(temp, ref remote);
                }
                catch (SocketException)
                {
                    continue;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                // Data read while paused, or after the socket was replaced, is thrown away.
                if (n <= 0 || mPaused || mSocket != socket)
                {
                    continue;
                }
                Buffer b = Buffer.Create();
                b.BeginWriting(false).Write(temp, 0, n);
                // Unlike TCP frames, datagrams carry no length prefix, so reading starts at 0.
                b.BeginReading(0);
                Datagram dg = new Datagram();
                dg.buffer = b;
                dg.ip = (IPEndPoint)remote;
                lock (mIn) mIn.Enqueue(dg);
                // A fresh endpoint for the next ReceiveFrom, leaving the one stored in dg
                // untouched.
                remote = new IPEndPoint(IPAddress.Any, 0);
            }
        }

        /// <summary>
        /// Sends the buffer's bytes (a packet still being written is ended as it stands) to ip.
        /// </summary>
        public bool Send(Buffer buffer, IPEndPoint ip)
        {
            Socket socket = mSocket;
            if (socket == null || ip == null)
            {
                return false;
            }
            buffer.BeginReading();
            try
            {
                socket.SendTo(buffer.buffer, buffer.position, buffer.size, SocketFlags.None, ip);
                return true;
            }
            catch (Exception e)
            {
                Debug.LogWarning("UdpProtocol.Send to " + ip + ": " + e.Message);
                return false;
            }
        }

        public bool ReceivePacket(out Buffer buffer, out IPEndPoint source)
        {
            lock (mIn)
            {
                if (mIn.Count != 0)
                {
                    Datagram dg = mIn.Dequeue();
                    buffer = dg.buffer;
                    source = dg.ip;
                    return true;
                }
            }
            buffer = null;
            source = null;
            return false;
        }
    }
}

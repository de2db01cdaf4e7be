/*
 * Connect starts a thread that tries each endpoint and leaves its outcome in mConnectResult, and a
 * receive thread cuts the byte stream into length-prefixed frames on mIn. Each Disconnect bumps
 * mGeneration, and every background thread carries the generation it started with. A thread
 * outlived by a Disconnect or a new Connect therefore discards its socket and frames instead of
 * touching the current link. Outgoing packets wait in mOut and are written on the caller's thread.
 * A remote close only sets mRemoteClosed, and ReceivePacket turns it into a Disconnect plus
 * ErrorToClose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;

namespace TinyNet
{
    /// <summary>
    /// A TCP link. Connecting and receiving run on background threads; everything the game sees
    /// (TCPConnected, HandShake, the connected callback, received frames, errors) happens in
    /// ReceivePacket, on the caller's thread. Received frames are whole, read position after the
    /// 4-byte length.
    /// </summary>
    public class TcpProtocol
    {
        public enum Stage
        {
            NotConnected,
            Connecting,
            Verifying,
            Connected,
        }

        /// <summary>
        /// 16 MiB (16,777,216 bytes); a larger or negative length prefix is treated as a corrupt
        /// stream.
        /// </summary>
        const int MaxPacketSize = 16 * 1024 * 1024;
        /// <summary>
        /// Applies per endpoint, so a failed external try followed by an internal try can take
        /// about 10 seconds.
        /// </summary>
        const int ConnectTimeoutMs = 5000;

        public ClientType _type;
        public Stage stage = Stage.NotConnected;
        public IPEndPoint tcpEndPoint;
        public bool isConnectFailed;
        public bool ErrorToClose;

        protected Queue<Buffer> mIn = new Queue<Buffer>();
        protected Queue<Buffer> mOut = new Queue<Buffer>();
        protected Buffer mBuffer;
        protected Action connectedCallback;

        IPEndPoint mInternalEndPoint;
        Socket mSocket;
        readonly object mLock = new object();
        volatile int mGeneration;
        /// <summary>
        /// 0 while pending, 1 for a connected socket, -1 when no endpoint connected.
        /// </summary>
        volatile int mConnectResult;
        volatile bool mRemoteClosed;

        public TcpProtocol(ClientType t, Action cb = null)
        {
            _type = t;
            connectedCallback = cb;
        }

        public bool isConnected
        {
            get { return stage == Stage.Connected; }
        }

        /// <summary>
        /// Tries externalIP, then internalIP when it differs; the result shows in the next
        /// ReceivePacket (TCPConnected, or isConnectFailed).
        /// </summary>
        public void Connect(IPEndPoint externalIP, IPEndPoint internalIP = null)
        {
            // Drops any previous link first: the generation bump makes older threads discard their
            // work, and the default clear empties both queues.
            Disconnect();
            tcpEndPoint = externalIP;
            mInternalEndPoint = internalIP;
            isConnectFailed = false;
            ErrorToClose = false;
            stage = Stage.Connecting;
            // Read after Disconnect so the new thread carries the current generation.
            int generation = mGeneration;
            Thread t = new Thread(() => ConnectThread(generation, externalIP, internalIP));
            t.IsBackground = true;
            t.Name = "TcpConnect " + _type;
            t.Start();
        }

        public void Reconnect()
        {
            if (tcpEndPoint != null)
            {
                Connect(tcpEndPoint, mInternalEndPoint);
            }
        }

        /// <summary>
        /// Closes the socket; clear also drops received frames not yet handed out and unsent packets.
        /// </summary>
        public void Disconnect(bool clear = true)
        {
            lock (mLock)
            {
                // Changing the generation under mLock means ConnectThread, which checks it under
                // the same lock, cannot install a socket after this point.
                mGeneration++;
                mConnectResult = 0;
                mRemoteClosed = false;
                if (mSocket != null)
                {
                    try
                    {
                        // Shutdown can throw on a socket that never connected; Close still runs.
                        mSocket.Shutdown(SocketShutdown.Both);
                    }
                    catch (Exception)
                    {
                    }
                    mSocket.Close();
                    mSocket = null;
                }
            }
            stage = Stage.NotConnected;
            if (clear)
            {
                lock (mIn) mIn.Clear();
                lock (mOut) mOut.Clear();
            }
        }

        void ConnectThread(int generation, IPEndPoint externalIP, IPEndPoint internalIP)
        {
            Socket socket = TryConnect(externalIP);
            // The internal endpoint is tried only when the external one failed and the two differ.
            if (socket == null && internalIP != null && !internalIP.Equals(externalIP))
            {
                socket = TryConnect(internalIP);
            }
            lock (mLock)
            {
                // A Disconnect or a newer Connect ran meanwhile, so the socket is closed rather
                // than handed over.
                if (generation != mGeneration)
                {
                    if (socket != null)
                    {
                        socket.Close();
                    }
                    return;
                }
                mSocket = socket;
                mConnectResult = socket != null ? 1 : -1;
            }
        }

        static Socket TryConnect(IPEndPoint ep)
        {
            if (ep == null)
            {
                return null;
            }
            Socket s = new Socket(ep.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
            try
            {
                s.NoDelay = true;
                IAsyncResult ar = s.BeginConnect(ep, null, null);
                // WaitOne returns false when ConnectTimeoutMs passes without a result; a refused
                // connection instead throws from EndConnect below and lands in the catch.
                if (!ar.AsyncWaitHandle.WaitOne(ConnectTimeoutMs))
                {
                    s.Close();
                    return null;
                }
                s.EndConnect(ar);
                return s;
            }
            catch (Exception)
            {
                s.Close();
                return null;
            }
        }

        /// <summary>
        /// This class never enters Verifying itself; an override can, and HandShake then runs once
        /// a frame arrives.
        /// </summary>
        protected virtual void TCPConnected()
        {
            stage = Stage.Connected;
            // Receiving starts before the callback, so frames arriving during it are already
            // queued.
            StartReceiving();
            if (connectedCallback != null)
            {
                connectedCallback();
            }
        }

        /// <summary>
        /// Called by ReceivePacket while Verifying and a frame is waiting in mIn.
        /// </summary>
        protected virtual void HandShake()
        {
            stage = Stage.Connected;
            if (connectedCallback != null)
            {
                connectedCallback();
            }
        }

        /// <summary>
        /// Snapshots socket and generation under mLock, so the receive thread is bound to the link
        /// that is current at this moment.
        /// </summary>
        protected void StartReceiving()
        {
            Socket socket;
            int generation;
            lock (mLock)
            {
                socket = mSocket;
                generation = mGeneration;
            }
            if (socket == null)
            {
                return;
            }
            Thread t = new Thread(() => ReceiveThread(socket, generation));
            t.IsBackground = true;
            t.Name = "TcpReceive " + _type;
            t.Start();
        }

        /// <summary>
        /// Frames are a 4-byte big-endian length, not counting itself, followed by that many bytes;
        /// for example 00 00 00 05 plus five bytes makes a 9-byte frame. pending holds the bytes
        /// that do not yet form a whole frame.
        /// </summary>
        void ReceiveThread(Socket socket, int generation)
        {
            byte[] temp = new byte[8192];
            byte[] pending = new byte[8192];
            int count = 0;
            try
            {
                while (true)
                {
                    int n = socket.Receive(temp);
                    // Zero means the peer closed its side.
                    if (n <= 0)
                    {
                        break;
                    }
                    if (count + n > pending.Length)
                    {
                        // The buffer doubles, or grows to fit exactly if doubling is too small:
                        // count 8000 plus n 1000 with an 8192-byte buffer gives 16384.
                        Array.Resize(ref pending, Math.Max(pending.Length * 2, count + n));
                    }
                    Array.Copy(temp, 0, pending, count, n);
                    count += n;

                    int offset = 0;
                    while (count - offset >= 4)
                    {
                        int len = NetUtils.SwapInt32(BitConverter.ToInt32(pending, offset));
                        // The throw ends the loop through the catch and, for the current
                        // generation, marks the link closed.
                        if (len < 0 || len > MaxPacketSize)
                        {
                            throw new InvalidDataException("bad TCP frame length " + len);
                        }
                        if (count - offset < 4 + len)
                        {
                            break;
                        }
                        Buffer b = Buffer.Create();
                        // The stored frame keeps its length prefix; reading starts at 4, so
                        // consumers see only the body.
                        b.BeginWriting(false).Write(pending, offset, 4 + len);
                        b.BeginReading(4);
                        lock (mIn)
                        {
                            // Checked while holding mIn, so a stale thread stops without adding
                            // frames to a newer link's queue.
                            if (generation != mGeneration)
                            {
                                return;
                            }
                            mIn.Enqueue(b);
                        }
                        offset += 4 + len;
                    }
                    if (offset > 0)
                    {
                        // Moves the leftover bytes of a partial frame to the front, for the next
                        // Receive to complete.
                        Array.Copy(pending, offset, pending, 0, count - offset);
                        count -= offset;
                    }
                }
            }
            catch (Exception e)
            {
                // Socket and disposal errors are the normal end once the socket is closed, so only
                // other errors on the current link are logged.
                if (generation == mGeneration && !(e is SocketException) && !(e is ObjectDisposedException))
                {
                    Debug.LogError("TcpProtocol " + _type + ": " + e.Message);
                }
            }
            // Reached on every exit from the loop except the stale return; ReceivePacket then
            // disconnects.
            if (generation == mGeneration)
            {
                mRemoteClosed = true;
            }
        }

        /// <summary>
        /// Sends the buffer's bytes (a packet still being written is ended as it stands). Instant
        /// sends go out now once the socket is up (Verifying or Connected); other sends, and sends
        /// before that, wait in mOut until Connected.
        /// </summary>
        public void SendTcpPacket(Buffer buffer, bool instant = false)
        {
            // The copy lets the caller reuse its buffer at once, and only the copy is queued or
            // written.
            buffer.BeginReading();
            Buffer copy = Buffer.Create();
            buffer.CopyTo(copy);
            copy.pid = buffer.pid;
            if (instant && (stage == Stage.Verifying || stage == Stage.Connected))
            {
                // Once Connected, queued packets go first so the instant one does not overtake
                // them; while Verifying, queued packets stay until Connected.
                if (stage == Stage.Connected)
                {
                    FlushOut();
                }
                Write(copy);
            }
            else
            {
                lock (mOut) mOut.Enqueue(copy);
            }
        }

        void FlushOut()
        {
            // Takes one packet per lock, so the socket send runs without holding mOut.
            while (true)
            {
                Buffer b;
                lock (mOut)
                {
                    if (mOut.Count == 0)
                    {
                        return;
                    }
                    b = mOut.Dequeue();
                }
                Write(b);
            }
        }

        void Write(Buffer b)
        {
            Socket socket;
            int generation;
            lock (mLock)
            {
                socket = mSocket;
                generation = mGeneration;
            }
            // With no socket, as after a Disconnect, the packet is dropped.
            if (socket == null)
            {
                return;
            }
            try
            {
                // A failed send on the current generation counts as a remote close, handled in the
                // next ReceivePacket.
                socket.Send(b.buffer, b.position, b.size, SocketFlags.None);
            }
            catch (Exception)
            {
                if (generation == mGeneration)
                {
                    mRemoteClosed = true;
                }
            }
        }

        /// <summary>
        /// Advances the link (connect result, handshake, pending sends, remote close) and hands out
        /// the next received frame once Connected.
        /// </summary>
        public bool ReceivePacket(out Buffer buffer)
        {
            // Steps run in a fixed order: connect result, handshake, pending sends, one frame,
            // then the close check. The close check is reached only when no frame was returned, so
            // frames already received are handed out before the link is torn down.
            buffer = null;
            if (stage == Stage.Connecting && mConnectResult != 0)
            {
                bool ok = mConnectResult > 0;
                // Reset so the result is acted on only once.
                mConnectResult = 0;
                if (ok)
                {
                    TCPConnected();
                }
                else
                {
                    stage = Stage.NotConnected;
                    isConnectFailed = true;
                }
            }
            if (stage == Stage.Verifying)
            {
                int waiting;
                lock (mIn) waiting = mIn.Count;
                if (waiting > 0)
                {
                    HandShake();
                }
            }
            if (stage == Stage.Connected)
            {
                FlushOut();
                lock (mIn)
                {
                    if (mIn.Count > 0)
                    {
                        buffer = mIn.Dequeue();
                        return true;
                    }
                }
            }
            // Disconnect does not touch ErrorToClose, so it is set afterwards and stays true until
            // the next Connect.
            if (mRemoteClosed && (stage == Stage.Verifying || stage == Stage.Connected))
            {
                Disconnect();
                ErrorToClose = true;
            }
            return false;
        }
    }
}

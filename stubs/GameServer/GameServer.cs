// Stand-in for the game's server: the TCP side. Listens on 127.0.0.1, does the DH64 handshake and reads and writes frames with the game's frame code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Threading;
using TinyNet;
using Buffer = TinyNet.Buffer;

namespace GameServer
{
    /// <summary>
    /// Start(port) listens on loopback (port 0 takes a free port, see Port); every client gets a
    /// background thread that does the handshake, then reads request frames and answers each with a
    /// reply frame (packet id = request id) and, when there are pushes, a push frame (packet id 0).
    /// The answers come from Logic, one player's profile, shared by all links. Nothing here touches
    /// the game's static state: each link keeps its own RC4 key.
    /// </summary>
    public class GameServer
    {
        const int MaxFrameLength = 1024 * 1024;

        TcpListener mListener;
        Thread mAcceptThread;
        readonly List<Socket> mClients = new List<Socket>();
        volatile bool mRunning;

        /// <summary>
        /// The port listened on (the one picked when Start got 0).
        /// </summary>
        public int Port { get; private set; }

        /// <summary>
        /// Replies and pushes go out RC4-encrypted (EncryptStream) when set, plain otherwise.
        /// </summary>
        public bool EncryptReplies = true;

        /// <summary>
        /// Test switch: the next request with this id is read and left unanswered (as if lost), then the switch
        /// clears itself. 0: every request is answered.
        /// </summary>
        public volatile int DropRequest;

        /// <summary>
        /// The game rules and the profile; created on the first Start from the config tables under
        /// Application.dataPath, and kept across Stop/Start.
        /// </summary>
        public GameLogic Logic { get; private set; }

        public bool IsRunning
        {
            get { return mRunning; }
        }

        public void Start(int port)
        {
            if (mRunning)
            {
                throw new InvalidOperationException("GameServer: already started on port " + Port);
            }
            if (Logic == null)
            {
                Logic = new GameLogic(ServerTables.Load());
            }
            mListener = new TcpListener(IPAddress.Loopback, port);
            mListener.Start();
            Port = ((IPEndPoint)mListener.LocalEndpoint).Port;
            mRunning = true;
            mAcceptThread = new Thread(AcceptLoop);
            mAcceptThread.IsBackground = true;
            mAcceptThread.Name = "GameServer accept";
            mAcceptThread.Start();
            Console.WriteLine("[GameServer] listening on 127.0.0.1:" + Port);
        }

        public void Stop()
        {
            if (!mRunning)
            {
                return;
            }
            mRunning = false;
            mListener.Stop();
            lock (mClients)
            {
                foreach (Socket s in mClients)
                {
                    s.Close();
                }
                mClients.Clear();
            }
            mAcceptThread.Join(1000);
            Console.WriteLine("[GameServer] stopped");
        }

        void AcceptLoop()
        {
            while (mRunning)
            {
                Socket socket;
                try
                {
                    socket = mListener.AcceptSocket();
                }
                catch (Exception)
                {
                    break;
                }
                socket.NoDelay = true;
                lock (mClients)
                {
                    mClients.Add(socket);
                }
                Thread t = new Thread(() => Serve(socket));
                t.IsBackground = true;
                t.Name = "GameServer client";
                t.Start();
            }
        }

        void Serve(Socket socket)
        {
            try
            {
                using (NetworkStream stream = new NetworkStream(socket, false))
                {
                    byte[] key = HandShake(stream);
                    if (key == null)
                    {
                        return;
                    }
                    Buffer frame;
                    while ((frame = ReadFrame(stream)) != null)
                    {
                        short id;
                        byte[] body;
                        if (!ReadRequest(frame, key, out id, out body))
                        {
                            Console.WriteLine("[GameServer] bad request frame, closing the link");
                            break;
                        }
                        if (id != 0 && id == DropRequest)
                        {
                            DropRequest = 0;
                            Console.WriteLine("[GameServer] request " + id + " dropped");
                            continue;
                        }
                        Reply reply = Logic.Handle(id, body);
                        Send(stream, reply.PacketId, reply.Messages, key);
                        if (reply.Pushes.Count > 0)
                        {
                            Send(stream, 0, reply.Pushes, key);
                        }
                    }
                }
            }
            catch (IOException)
            {
            }
            catch (SocketException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
            catch (Exception e)
            {
                Console.WriteLine("[GameServer] " + e);
            }
            finally
            {
                lock (mClients)
                {
                    mClients.Remove(socket);
                }
                socket.Close();
            }
        }

        /// <summary>
        /// Client: [9][1][client public]; server: [9][1][server public]. The link's RC4 key is
        /// SHA-256 of the big-endian DH64 secret, as TcpProtocolDH computes it.
        /// </summary>
        static byte[] HandShake(Stream stream)
        {
            Buffer frame = ReadFrame(stream);
            if (frame == null)
            {
                return null;
            }
            BinaryReader reader = frame.BeginReading(4);
            if (frame.size != 9 || reader.ReadByte() != 1)
            {
                Console.WriteLine("[GameServer] no DH64 handshake, closing the link");
                return null;
            }
            ulong clientPublic = NetUtils.SwapUInt64(reader.ReadUInt64());
            DH64 dh = new DH64();
            ulong serverPrivate;
            ulong serverPublic;
            dh.KeyPair(out serverPrivate, out serverPublic);
            ulong secret = dh.Secret(serverPrivate, clientPublic);
            byte[] key = SHA256.HashData(BitConverter.GetBytes(NetUtils.SwapUInt64(secret)));

            Buffer answer = Buffer.Create();
            BinaryWriter writer = answer.BeginWriting(false);
            writer.Write(NetUtils.SwapInt32(9));
            writer.Write((byte)1);
            writer.Write(NetUtils.SwapUInt64(serverPublic));
            answer.EndWriting();
            stream.Write(answer.buffer, answer.position, answer.size);
            return key;
        }

        /// <summary>
        /// One whole frame, read position after its 4-byte length; null when the link closed.
        /// </summary>
        static Buffer ReadFrame(Stream stream)
        {
            byte[] head = ReadBytes(stream, 4);
            if (head == null)
            {
                return null;
            }
            int length = NetUtils.SwapInt32(BitConverter.ToInt32(head, 0));
            if (length < 1 || length > MaxFrameLength)
            {
                throw new InvalidDataException("GameServer: bad frame length " + length);
            }
            byte[] rest = ReadBytes(stream, length);
            if (rest == null)
            {
                return null;
            }
            Buffer frame = Buffer.Create();
            BinaryWriter writer = frame.BeginWriting(false);
            writer.Write(head);
            writer.Write(rest);
            frame.BeginReading(4);
            return frame;
        }

        static byte[] ReadBytes(Stream stream, int count)
        {
            byte[] data = new byte[count];
            int got = 0;
            while (got < count)
            {
                int n = stream.Read(data, got, count - got);
                if (n <= 0)
                {
                    return null;
                }
                got += n;
            }
            return data;
        }

        /// <summary>
        /// [NetStreamType][packet id][protobuf body]; an EncryptStream frame is decrypted from its
        /// packet id on with a fresh keystream.
        /// </summary>
        static bool ReadRequest(Buffer frame, byte[] key, out short id, out byte[] body)
        {
            id = 0;
            body = null;
            BinaryReader reader = frame.BeginReading(4);
            byte type = reader.ReadByte();
            int count = frame.size;
            byte[] data;
            if (type == NetStreamType.EncryptStream)
            {
                data = new byte[count];
                if (new RC4Stream(reader.BaseStream, key).Read(data, 0, count) != count)
                {
                    return false;
                }
            }
            else if (type == NetStreamType.NonEncryptStream)
            {
                data = reader.ReadBytes(count);
            }
            else
            {
                return false;
            }
            if (data.Length < 2)
            {
                return false;
            }
            id = NetUtils.SwapInt16(BitConverter.ToInt16(data, 0));
            body = new byte[data.Length - 2];
            Array.Copy(data, 2, body, 0, body.Length);
            return true;
        }

        /// <summary>
        /// [length][NetStreamType][packet id] then per message [2 + body length][message id][body].
        /// </summary>
        void Send(Stream stream, short packetId, List<KeyValuePair<short, byte[]>> messages, byte[] key)
        {
            bool encrypt = EncryptReplies;
            Buffer frame = Buffer.Create();
            BinaryWriter writer = frame.BeginPacket(BufferConst.Head4);
            writer.Write(encrypt ? NetStreamType.EncryptStream : NetStreamType.NonEncryptStream);
            writer.Write(NetUtils.SwapInt16(packetId));
            foreach (KeyValuePair<short, byte[]> m in messages)
            {
                if (m.Value.Length > short.MaxValue - 2)
                {
                    throw new InvalidOperationException("GameServer: message " + m.Key + " is too long for a frame (" + m.Value.Length + " bytes)");
                }
                writer.Write(NetUtils.SwapInt16((short)(2 + m.Value.Length)));
                writer.Write(NetUtils.SwapInt16(m.Key));
                writer.Write(m.Value);
            }
            frame.EndPacket(ClientType.Game);

            byte[] bytes = new byte[frame.size];
            Array.Copy(frame.buffer, frame.position, bytes, 0, bytes.Length);
            if (encrypt)
            {
                using (MemoryStream sealedPart = new MemoryStream())
                {
                    new RC4Stream(sealedPart, key).Write(bytes, 5, bytes.Length - 5);
                    Array.Copy(sealedPart.ToArray(), 0, bytes, 5, bytes.Length - 5);
                }
            }
            stream.Write(bytes, 0, bytes.Length);
        }
    }
}

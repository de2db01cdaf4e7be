using System;
using System.IO;

/*
 * TCP frame (all integers big-endian, written through NetUtils):
 *   [length int32: bytes after these 4][NetStreamType byte: 0 plain, 1 RC4][packet id int16][payload]
 * Request (client -> server): payload is the protobuf body of message <packet id>.
 * Reply/push (server -> client): packet id is the request id it answers (pid; 0 for a push), then
 *   any number of sub-messages [len int16 = 2 + body length][message id int16][protobuf body].
 * RC4 (EncryptStream): everything from byte 5 on (packet id and payload) is RC4 with a fresh
 *   keystream per frame; the key is SHA-256 of the 8 big-endian bytes of the DH64 secret.
 * Handshake (TCPType.DH64): client sends [9][1][client public uint64], server answers
 *   [9][1][server public uint64]; no NetStreamType byte in these two frames.
 * UDP datagram: [length int16: bytes after these 2][session uint16][seq uint16][remote seq uint16]
 *   [ack bits uint32][packet id int16][protobuf body].
 */
namespace TinyNet
{
    /// <summary>
    /// A packet buffer over a MemoryStream. While writing, size is the bytes written; while reading,
    /// size is the bytes left after the read position.
    /// </summary>
    public class Buffer
    {
        static int sReqid = 0;

        protected MemoryStream mStream;
        protected BinaryWriter mWriter;
        protected BinaryReader mReader;
        protected int mSize = 0;
        protected bool mWriting = false;

        public short pid;
        public int reqid;
        public float firstTime;

        protected Buffer()
        {
            mStream = new MemoryStream();
            mWriter = new BinaryWriter(mStream);
            mReader = new BinaryReader(mStream);
        }

        public static Buffer Create(PackageType type = PackageType.Normal)
        {
            if (type == PackageType.RC4)
            {
                return new NetBufferRc4();
            }
            return new Buffer();
        }

        public int size
        {
            get { return mWriting ? (int)mStream.Position : mSize - (int)mStream.Position; }
        }

        public int position
        {
            get { return (int)mStream.Position; }
            set { mStream.Seek(value, SeekOrigin.Begin); }
        }

        public byte[] buffer
        {
            get { return mStream.GetBuffer(); }
        }

        public BinaryWriter BeginWriting(bool append)
        {
            if (!append || !mWriting)
            {
                mStream.Seek(0, SeekOrigin.Begin);
                mSize = 0;
            }
            mWriting = true;
            return mWriter;
        }

        public BinaryWriter BeginWriting(int startOffset)
        {
            mStream.Seek(startOffset, SeekOrigin.Begin);
            mWriting = true;
            return mWriter;
        }

        public int EndWriting()
        {
            if (mWriting)
            {
                mSize = position;
                mStream.Seek(0, SeekOrigin.Begin);
                mWriting = false;
            }
            return mSize;
        }

        public BinaryReader BeginReading()
        {
            if (mWriting)
            {
                mWriting = false;
                mSize = (int)mStream.Position;
                mStream.Seek(0, SeekOrigin.Begin);
            }
            return mReader;
        }

        public BinaryReader BeginReading(int startOffset)
        {
            if (mWriting)
            {
                mWriting = false;
                mSize = (int)mStream.Position;
            }
            mStream.Seek(startOffset, SeekOrigin.Begin);
            return mReader;
        }

        /// <summary>
        /// Copies the bytes from the read position on into target, which is left ready to read from 0.
        /// </summary>
        public void CopyTo(Buffer target)
        {
            BinaryWriter w = target.BeginWriting(false);
            int bytes = size;
            if (bytes > 0)
            {
                w.Write(buffer, position, bytes);
            }
            target.EndWriting();
        }

        protected int PacketReqid()
        {
            reqid = System.Threading.Interlocked.Increment(ref sReqid);
            return reqid;
        }

        public virtual BinaryWriter BeginPacket(Int16 packet, int head = BufferConst.Head4)
        {
            BinaryWriter bw = BeginPacket(head);
            bw.Write(NetStreamType.NonEncryptStream);
            bw.Write(NetUtils.SwapInt16(packet));
            PacketReqid();
            pid = packet;
            return bw;
        }

        public BinaryWriter BeginPacket(int head)
        {
            BinaryWriter bw = BeginWriting(false);
            if (head == BufferConst.Head4)
            {
                bw.Write((Int32)0);
            }
            if (head == BufferConst.Head2)
            {
                bw.Write((UInt16)0);
            }
            return bw;
        }

        public virtual int EndPacket(ClientType ctype = ClientType.Game, int head = BufferConst.Head4)
        {
            if (mWriting)
            {
                mSize = position;
                mStream.Seek(0, SeekOrigin.Begin);
                if (head == BufferConst.Head4)
                {
                    mWriter.Write(NetUtils.SwapInt32(mSize - head));
                }
                if (head == BufferConst.Head2)
                {
                    mWriter.Write(NetUtils.SwapInt16((Int16)(mSize - head)));
                }
                mStream.Seek(0, SeekOrigin.Begin);
                mWriting = false;
            }
            return mSize;
        }

        /// <summary>
        /// A plain frame needs no preparing: reading goes on from the current position (the packet
        /// id, right after the NetStreamType byte).
        /// </summary>
        public virtual BinaryReader PreHandleBuffer(ClientType ctype = ClientType.Game)
        {
            return BeginReading();
        }
    }
}

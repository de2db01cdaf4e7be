/*
 * Builds and unpacks TCP packets whose body is RC4-encrypted. The layout is a length field, a
 * one-byte stream type, a big-endian 2-byte packet ID and then the parameters. BeginPacket writes
 * a zeroed length placeholder, the type and the ID, and the caller then writes the parameters.
 * EndPacket encrypts everything after the type byte and then fills in the length. PreHandleBuffer
 * does the reverse on a received buffer, picking the key for game or fight traffic from two static
 * keys shared by every instance.
 */
using System;
using System.IO;

namespace TinyNet
{
    public class BufferConst
    {
        public const int Head4 = 4;
        public const int Head2 = 2;
    }

    /// 预处理
    //TCP数据包[PacketLen,NetStreamType,PacketID,Params]
//协议头： PacketLen 4 | NetStreamType 1 | PacketID 2 | Params
    public class NetBufferRc4 : TinyNet.Buffer
    {
        /// <summary>
        /// Both keys are static and read on every EndPacket and PreHandleBuffer call, so whichever
        /// value was assigned last is used. Fight traffic uses rc4Fight and every other client type
        /// uses rc4key.
        /// </summary>
        static byte[] rc4key = null;
        static byte[] rc4Fight = null;

        public static byte[] RC4Key
        {
            set { rc4key = value; }
        }

        public static byte[] RC4Fight
        {
            set { rc4Fight = value; }
        }

        /// <summary>
        /// Does nothing unless a packet is being written, so a second call just returns the size
        /// from the first.
        /// </summary>
        public override int EndPacket(ClientType ctype = ClientType.Game, int head = BufferConst.Head4)
        {
            if (mWriting)
            {
                byte[] sturckey;
                if (ctype == ClientType.Fight)
                {
                    sturckey = rc4Fight;
                }
                else
                {
                    sturckey = rc4key;
                }
                mSize = position;

                RC4Stream rc = new RC4Stream(mStream, sturckey);
                // position marks the end of the written parameters, so mSize is the whole packet.
                // Offset 5 skips the 4-byte length and the type byte, which stay in plain text
                // while the packet ID and parameters are overwritten with their encrypted form.
                long seek = 5;
                rc.Seek(seek, System.IO.SeekOrigin.Begin);   //从第1 + head个字节开始写入

                rc.Write(buffer, 5, mSize - 5);   //从第1 + head个字节开始读取数据写到输出流
                mStream.Seek(0, SeekOrigin.Begin);
                if (head == BufferConst.Head4)
                {
                    // The length excludes the length field itself. A 13-byte packet (4+1+2+6) gets
                    // 9, written big-endian.
                    mWriter.Write(NetUtils.SwapInt32(mSize - head));
                }
                if (head == BufferConst.Head2)
                {
                    mWriter.Write(NetUtils.SwapInt16((Int16)(mSize - head)));
                }
                // Rewinds so the finished packet can be read from its start.
                mStream.Seek(0, SeekOrigin.Begin);

                mWriting = false;
            }
            return mSize;
        }

        public override BinaryWriter BeginPacket(Int16 packet, int head = BufferConst.Head4)
        {
            // The 4-byte length placeholder written here is overwritten by EndPacket.
            BinaryWriter bw = BeginWriting(false);

            //添加包体长度占位符
            if (head == BufferConst.Head4)
            {
                bw.Write((Int32)0);
            }
            if (head == BufferConst.Head2)
            {
                bw.Write((UInt16)0);
            }
            //添加包体加密类型标识
            bw.Write(NetStreamType.EncryptStream);
            //添加协议ID
            bw.Write(NetUtils.SwapInt16(packet));

            PacketReqid();
            pid = packet;

            return bw;
        }

        /**打开备份的Buffer，不能做任何修改*/
        public override BinaryReader PreHandleBuffer(ClientType ctype = ClientType.Game)
        {
            byte[] sturckey;
            if (ctype == ClientType.Fight)
            {
                sturckey = rc4Fight;
            }
            else
            {
                sturckey = rc4key;
            }

            BinaryReader br = BeginReading(0);
            // dataLen equals packetsize - 1, the bytes after the type byte. A 13-byte packet has
            // length 9 and 8 bytes to decrypt; the clamps keep the count between 0 and what is
            // actually left in the stream.
            int packetsize = NetUtils.SwapInt32(br.ReadInt32());
            byte encryptType = br.ReadByte();
            int dataLen = packetsize - 3 + 2;
            long remaining = br.BaseStream.Length - br.BaseStream.Position;
            if (dataLen < 0)
            {
                dataLen = 0;
            }
            if (dataLen > remaining)
            {
                dataLen = (int)remaining;
            }
            byte[] dataPacket = new byte[dataLen];
            RC4Stream rc = new RC4Stream(br.BaseStream, sturckey);
            rc.Read(dataPacket, 0, dataLen);
            br.BaseStream.Seek(3, SeekOrigin.Begin);

            // The decrypted bytes go back through the writer from BeginWriting(3). The reader is
            // then moved to offset 3, where ProcessPacket reads the packet ID next.
            BinaryWriter oldbw = BeginWriting(3);
            oldbw.Write(dataPacket);
            br.BaseStream.Seek(3, SeekOrigin.Begin);

            return br;
        }

    }
}

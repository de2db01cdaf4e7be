/*
 * Adds NetReliable sequence and ack tracking to UdpProtocol. BeginSend writes a header, and
 * EndSend fills in the length, sends the datagram and records it with PacketSent. The header holds
 * a length, a session, the local and remote sequences, 32 ack bits and the packet ID, all
 * big-endian. ReceivePacket dequeues a datagram, parses that header and applies its ack right
 * away. It keeps the datagram's own sequence and size for NotifyReliableSystem, which the caller
 * invokes after the message is handled.
 */
using System;
using System.IO;
using System.Net.Sockets;
using UnityEngine;

namespace TinyNet
{
    /// <summary>
    /// Semi-reliable broadcast class
    /// 参考：https://blog.imgtec.com/powervr/developer-diaries-moving-towards-a-new-network-stack-for-unity-multiplayer
    /// </summary>
    public class NetReliableUdp : UdpProtocol
    {
        public NetReliable reliable = null;

        /// <summary>
        /// Static, so all instances share one outgoing buffer between BeginSend and EndSend.
        /// </summary>
        static Buffer buffer;

        float currTime = 0;
        private readonly float maxTimeout = 10f;

        bool StartTimeout = false;

        ushort tmpSequence = 0;
        int tmpLen = -1;

        protected virtual void OnStart()
        {
            reliable = new NetReliable();
            StartTimeout = false;
        }

        public void UpdateLogic(float deltaTime)
        {
            if(reliable != null)
            {
                reliable.Update(deltaTime);
            }

            // While this timer runs, currTime accumulates Unity's Time.deltaTime and ReceivePacket
            // resets it to 0. After more than 10 s without a datagram, Clear stops the timer.
            if (StartTimeout)
            {
                currTime += Time.deltaTime;
                if (currTime > maxTimeout)
                {
                    Clear();
                }
            }
        }

        public void Clear()
        {
            StartTimeout = false;
            currTime = 0;
        }

        public virtual bool Start(int port)
        {
            // reliable is only created when the base start succeeds, and BeginSend and
            // ReceivePacket use it, so Start must succeed first.
            bool start = base.Start(port);
            if (start)
            {
                OnStart();
            }
            return start;
        }

        public System.IO.BinaryWriter BeginSend(Int16 packetid, ushort session)
        {
            buffer = TinyNet.Buffer.Create();
            System.IO.BinaryWriter bw = buffer.BeginPacket(DiagramHead);
           
            bw.Write(NetUtils.SwapUInt16(session));
            //UDP数据包[PacketLen, Local_sequence, RemoteSequence, receivedQueue, PacketID, Params]
            //在usingUDP中BeginPacket步骤上增加了TYPE类型SESSION, seq, rseq, event_seq
            ushort Lseq = reliable.LocalSequence;
            ushort Reseq = reliable.RemoteSequence;
            uint bits = reliable.GenerateAckBits();

            // After the 2-byte length come 12 header bytes: session, local sequence, remote
            // sequence (2 each), ack bits (4) and packet ID (2). ReceivePacket subtracts that 12
            // to get the body size.
            bw.Write(NetUtils.SwapUInt16(Lseq));
            bw.Write(NetUtils.SwapUInt16(Reseq));
            bw.Write(NetUtils.SwapUInt32(bits));

            bw.Write(NetUtils.SwapInt16(packetid));


            return bw;
        }

        public void EndSend()
        {
            buffer.EndPacket(ClientType.Game, DiagramHead);
            SendReliablePacket(buffer);
            buffer = null;
        }

        private void SendReliablePacket(Buffer buffer)
        {
            //有可能成功也有可能失败
            Send(buffer, Address);

            // Recorded whether or not Send succeeded, so the local sequence always advances.
            reliable.PacketSent(buffer.size);
        }

        void ResetTmp(UInt16 seq = 0, int len = -1)
        {
            tmpSequence = seq;
            tmpLen = len;
        }
        public void NotifyReliableSystem()
        {
            // Does nothing while the stored values are ResetTmp's defaults, so a datagram with
            // sequence 0 is never recorded as received.
            if (tmpSequence != 0 && tmpLen != -1)
            {
                reliable.PacketReceived(tmpSequence, tmpLen);
            }
        }

        public virtual void ProcessDiagram()
        {
            Buffer buffer = null;
            System.Net.IPEndPoint ip = null;
            ReceivePacket(out buffer, out ip);
            //解析协议
            System.IO.BinaryReader br = buffer.BeginReading();
            if (buffer.size == 0)
            {
                return;
            }
            short packetId = NetUtils.SwapInt16(br.ReadInt16());

            int bodysize = buffer.size;

            if (bodysize > 0)
            {
                byte[] temp = null;
                NetMessage netMessage = NetMessageManager.getMessage(packetId);
                // Reads up to buffer.size bytes, taking whatever remains after the packet ID.
                temp = br.ReadBytes(bodysize);
                if (netMessage != null)
                {
                    object o = null;
                    using (System.IO.MemoryStream send = new System.IO.MemoryStream(temp))
                    {
                        Type msgType = PbMapping.getPbType(packetId);
                        o = ProtoBuf.Serializer.NonGeneric.Deserialize(msgType, send);
                        netMessage.msgHandler.Invoke(netMessage.obj, new object[] { o });
                    }
                }
            }
            else
            {
                NetMessage netMessage = NetMessageManager.getMessage(packetId);
                if (netMessage != null)
                {
                    object o = null;
                    netMessage.msgHandler.Invoke(netMessage.obj, new object[] { o });
                }
            }
        }

        public virtual bool ReceivePacket(out Buffer buffer, out System.Net.IPEndPoint source, out int pbsize)
        {
            if (mPort == 0)
            {
                Stop();
                throw new System.InvalidOperationException("You must specify a non-zero port to UdpProtocol.Start() before you can receive data.");
            }
            // currTime is reset here, so any received datagram restarts the idle timer.
            if (mIn.Count != 0)
            {
                lock (mIn)
                {
                    currTime = 0;
                    Datagram dg = mIn.Dequeue();
                    buffer = dg.buffer;
                    source = dg.ip;
                    BinaryReader br = dg.buffer.BeginReading(0);
                    int packetlen = NetUtils.SwapInt16(br.ReadInt16());  //包长
                    br.ReadUInt16(); //SessionId
                    ushort seuq = NetUtils.SwapUInt16(br.ReadUInt16());
                    ushort rseq = NetUtils.SwapUInt16(br.ReadUInt16());
                    uint bits = NetUtils.SwapUInt32(br.ReadUInt32());
                    // packetlen counts the bytes after the 2-byte length field. A length of 32
                    // gives a 20-byte protobuf body and a 34-byte datagram.
                    pbsize = packetlen - 12;
                    int size = packetlen + 2;
                    ResetTmp(seuq, size);
                    // The peer's ack is applied immediately on receipt, while this datagram's own
                    // sequence waits for NotifyReliableSystem.
                    reliable.ProcessAck(rseq, bits);
                    return true;
                }
            }

            buffer = null;
            source = null;
            pbsize = 0;
            return false;
        }
    }
}

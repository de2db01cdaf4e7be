/*
 * Drives one client connection: a TCP link (TcpProtocol or TcpProtocolDH, chosen by TCPType), an
 * optional heartbeat manager, a resend manager and a list of reliable UDP links. Outgoing TCP
 * packets are built with BeginSend, filled through the returned writer, then finished with EndSend
 * or AddWait. These calls share one static buffer across all clients, so one packet must be
 * finished before the next is begun. ProcessPackets drains received UDP datagrams and TCP packets
 * and dispatches each message to the handler registered in NetMessageManager, after protobuf
 * deserialization into the type from PbMapping. UpdateLogic is called each frame to advance
 * heartbeat, resend and UDP reliability timing.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using System.Net;
using ProtoBuf;

namespace TinyNet
{
    //客户端连接
    public class NetClient
    {
        private TcpProtocol mTcp;

        /// <summary>
        /// ProcessPackets stops draining both UDP and TCP input as soon as this is false.
        /// </summary>
        public bool isActive = true;   //表示是否框架正在工作

        public List<UdpProtocol> udpConnections = new List<UdpProtocol>();

        private ClientType _clientType;

        /// <summary>
        /// Holds the most recent TCP packet taken by ProcessPackets.
        /// </summary>
        private Buffer buffer;
        private Buffer udpbuffer;
        private TCPType _type;

        public ClientType NetClientType
        {
            get
            {
                return _clientType;
            }
        }

        private HeartbeatMgr _heartMgr;
        private NetResendMgr _resendMgr;

        public bool isConnected
        {
            get
            {
                return mTcp.isConnected;
            }
        }

        public bool isConnecting
        {
            get
            {
                // A link still verifying after the socket connects also counts as connecting.
                return mTcp.stage == TcpProtocol.Stage.Connecting || mTcp.stage == TcpProtocol.Stage.Verifying;
            }
        }

        public bool isTcpConnectFailed
        {
            get { return mTcp.isConnectFailed; }
            set { mTcp.isConnectFailed = value; }
        }

        public bool isTcpClose
        {
            get { return mTcp.ErrorToClose; }
            set { mTcp.ErrorToClose = value; }
        }

        /// <summary>
        /// DH64 selects TcpProtocolDH; Normal and any other value use TcpProtocol. The resend
        /// manager shares the same TCP object and calls TcpTimeout when it gives up.
        /// </summary>
        public NetClient(TCPType type,ClientType c)
        {
            switch (type)
            {
                case TCPType.Normal:
                    mTcp = new TcpProtocol(c, TcpConnected);
                    break;
                case TCPType.DH64:
                    mTcp = new TcpProtocolDH(c, TcpConnected);
                    break;
                default:
                    mTcp = new TcpProtocol(c, TcpConnected);
                    break;
            }       
            _clientType = c;
            CreateHeartMgr();
            _resendMgr = new NetResendMgr(TcpTimeout);
            _resendMgr.TCP = mTcp;
        }

        public bool StartReliableUDP(int port = -1)
        {
            NetReliableUdp UDP = new NetReliableUdp();
            // The link is added to udpConnections only when Start succeeds; otherwise the caller
            // just gets false.
            if (UDP.Start(port))
            {
                udpConnections.Add(UDP);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Every path returns true, so the UDP drain loop in ProcessPackets keeps going. An empty
        /// buffer, or a protobuf size larger than the buffer, drops the datagram without recording
        /// it as received.
        /// </summary>
        bool ProcessDiagram(Buffer buffer, IPEndPoint ip, int pbsize, NetReliableUdp udp)
        {
            //解析协议
            System.IO.BinaryReader br = (System.IO.BinaryReader)buffer.BeginReading();
            if (buffer.size == 0)
            {
                return true;
            }

            if (pbsize > buffer.size)
            {
                return true;
            }

            // The packet ID is big-endian and comes first; the next pbsize bytes are the protobuf
            // body.
            short packetId = NetUtils.SwapInt16(br.ReadInt16());

            bool ret = true;

            if (pbsize > 0)
            {
                byte[] temp = null;
                NetMessage netMessage = NetMessageManager.getMessage(packetId);
                temp = br.ReadBytes(pbsize);
                if (netMessage != null)
                {
                    object o = null;
                    using (MemoryStream send = new MemoryStream(temp))
                    {
                        Type msgType = PbMapping.getPbType(packetId);
                        try
                        {
                            o = ProtoBuf.Serializer.NonGeneric.Deserialize(msgType, send);
                            netMessage.msgHandler.Invoke(netMessage.obj, new object[] { o });
                            // Runs only after deserialization and the handler both succeed. If
                            // either throws, the catch below skips this, and the datagram's
                            // sequence is not recorded as received.
                            udp.NotifyReliableSystem();
                        }
                        catch (Exception ex)
                        {
                            byte[] dataPacket = send.ToArray();
                            for (int i = 0; i < dataPacket.Length; i++)
                            {

                            }
                        }

                    }
                }
            }
            else
            {
                NetMessage netMessage = NetMessageManager.getMessage(packetId);
                if (netMessage != null)
                {
                    object o = null;
                    // With no body, the handler is invoked with null rather than an empty message.
                    netMessage.msgHandler.Invoke(netMessage.obj, new object[] { o });
                }
            }
            return ret;
        }

        public void StopUDP()
        {
            foreach (var udps in udpConnections)
            {
                udps.Stop();
            }
            // The list is replaced rather than cleared, so stopped links are never updated again.
            udpConnections = new List<UdpProtocol>();
        }

        public void PauseUdp()
        {
            foreach (var udps in udpConnections)
            {
                udps.PauseReceive();
            }
        }

        public void ResumeUdp()
        {
            foreach (var udps in udpConnections)
            {
                udps.ResumeReceive();
            }
        }

        /// <summary>
        /// The resend manager's timeout is treated exactly like a missed heartbeat.
        /// </summary>
        public void TcpTimeout()
        {
            HeartBeatTimeout();
        }

        void CreateHeartMgr()
        {
            // Game and Fight get a heartbeat manager that starts disabled until EnableHeartbeat is
            // called. GateWay and Watch leave _heartMgr null, and every use of it checks for null.
            switch (_clientType)
            {
                case ClientType.GateWay:
                    _heartMgr = null;
                    break;
                case ClientType.Game:
                    _heartMgr = new HeartbeatMgr(9006, this, HeartBeatTimeout);
                    _heartMgr.Enable = false;
                    break;
                case ClientType.Fight:
                    _heartMgr = new HeartbeatMgr(2115, this, HeartBeatTimeout);
                    _heartMgr.Enable = false;
                    break;
                case ClientType.Watch:
                    break;
            }
        }

        public void BeforeResend()
        {
            if (_resendMgr != null)
            {
                _resendMgr.PrepareResend();
            }
        }

        public void Resend()
        {
            if (_resendMgr != null)
            {
                _resendMgr.Resend();
            }
        }

        public void TcpConnected()
        {
            GameEventManager.fireIn(GameEventManager.NetWorkConnected, _clientType);
        }

        public void EnableHeartbeat(bool enable = true)
        {
            if (_heartMgr != null)
            {
                _heartMgr.Enable = enable;
            }
        }

        /// <summary>
        /// Disables the heartbeat so it cannot fire again, drops the link, then raises ErrorToClose
        /// so code polling isTcpClose sees the failure.
        /// </summary>
        public void HeartBeatTimeout()
        {
            if (_heartMgr != null) _heartMgr.Enable = false;
            Disconnect();
            isTcpClose = true;
        }

        /// <summary>
        /// Static, so it is shared by every NetClient. A BeginSend before the previous packet is
        /// finished replaces the unfinished buffer.
        /// </summary>
        private static Buffer mBuffer = null;


        /**开始发送一个TCP协议*/
        public BinaryWriter BeginSend(Int16 type, PackageType packtype = PackageType.Normal)
        {
            // The package type chooses the Buffer subclass, for example the RC4 one, that writes
            // the header.
            mBuffer = Buffer.Create(packtype);
            return mBuffer.BeginPacket(type);
        }

        /**结束发送一个TCP协议*/
        public void EndSend(bool cache = true)
        {
            if (mBuffer != null)
            {
                // The TCP link's client type is passed so an RC4 buffer encrypts with the game or
                // fight key.
                mBuffer.EndPacket(mTcp._type);  //包体打包完成

                if (cache)
                {
                    if (_clientType == ClientType.Game)
                    {
                        _resendMgr.ShowNetMask();
                    }

                    // The buffer is cached before being sent, so a request is still tracked for
                    // resend even if this send fails.
                    _resendMgr.AddWait(mBuffer);  //发送请求缓存，等待服务器回传同用reqid的协议包取消缓存，否则重发
                }

                mTcp.SendTcpPacket(mBuffer, true);

                // Clearing the buffer makes a second EndSend a no-op until the next BeginSend.
                mBuffer = null;
            }
        }

        /**结束打包一个TCP协议，只缓存不发送*/
        public void AddWait(bool cache = true)
        {
            // Uses EndPacket's defaults, Game client type and 4-byte head, whatever the TCP link's
            // own type. Unlike EndSend, nothing is sent here.
            mBuffer.EndPacket();  //包体打包完成
            if (cache)
            {
                _resendMgr.AddWait(mBuffer);  //发送请求缓存，等待服务器回传同用reqid的协议包取消缓存，否则重发
            }
            mBuffer = null;
        }


        //重连TCP
        public void ReConnect()
        {
            mTcp.Reconnect();
        }

        public void Connect(IPEndPoint externalIP, IPEndPoint internalIP)
        {
            // Reconnecting to the endpoint already in use is skipped. Any other target first tears
            // down the current link, which also disables the heartbeat.
            if (mTcp.isConnected)
            {
                if (mTcp.tcpEndPoint.Equals(externalIP))
                {
                    return;
                }
            }

            Disconnect();
            mTcp.Connect(externalIP, internalIP);
        }


        public void ResetResendInfo()
        {
            if (_resendMgr != null)
            {
                _resendMgr.Clear();
            }
        }

        /// <summary>
        /// 断开网络连接
        /// </summary>
        public void Disconnect(bool flag = true)
        {
            if (_heartMgr != null)
            {
                _heartMgr.Enable = false;
            }

            mTcp.Disconnect(flag);
        }

        public void ResetAndClearStatus()
        {
            // Unlike HeartBeatTimeout, this clears the close and connect-failed flags after
            // disconnecting, leaving a fresh state.
            Disconnect();
            isTcpClose = false;
            isTcpConnectFailed = false;
        }

        public void UpdateLogic(float deltaTime)
        {
            //心跳通信管理
            if (_heartMgr != null && _heartMgr.Enable)
            {
                _heartMgr.Update(deltaTime);
            }

            //发送缓存管理
            if (_resendMgr != null)
            {
                _resendMgr.UpdateLogic();
            }

            // Each UDP link is cast to NetReliableUdp, which holds because StartReliableUDP only
            // adds that type; any other entry would throw InvalidCastException.
            for (var i = 0; i < udpConnections.Count; i++)
            {
                ((NetReliableUdp)udpConnections[i]).UpdateLogic(deltaTime);
            }
        }

        //是否有未发送完成的缓存
        public bool HasResendBuffer()
        {
            return _resendMgr != null && _resendMgr.HasUnsendMessage();
        }

        /// <summary>
        /// ProcessPackets
        /// </summary>
        public void ProcessPackets()
        {
            bool ret = true;
            //UDP
            System.Net.IPEndPoint ip = null;
            for (var i = 0; i < udpConnections.Count; i++)
            {
                NetReliableUdp udp = (NetReliableUdp)udpConnections[i];
                int pbsize = 0;
                Buffer udpBuffer = null;
                while (ret && isActive)
                {
                    if (!udp.ReceivePacket(out udpBuffer, out ip, out pbsize))
                    {
                        break;
                    }
                    ret = ProcessDiagram(udpBuffer, ip, pbsize, udp);
                }
            }

            //TCP
            ret = true;
            while (ret && isActive)
            {
                // A false from ProcessPacket ends the drain for this call, so further packets are
                // not read until the next call.
                if (!mTcp.ReceivePacket(out buffer))
                {
                    break;
                }

                ret = ProcessPacket(buffer, null);
            }
        }



        protected bool ProcessPacket(Buffer buffer, System.Net.IPEndPoint ip)
        {
            bool ret = true;

            System.IO.BinaryReader br = (System.IO.BinaryReader)buffer.BeginReading();
            if (buffer.size == 0)
            {
                return true;
            }

            // The first byte read is the stream type. Only the two known types are processed; any
            // other value makes ProcessPacket return false.
            byte type = br.ReadByte();

            Buffer tempBuffer = null;
            if (type == NetStreamType.NonEncryptStream)
            {
                tempBuffer = buffer;
            }
            if (type == NetStreamType.EncryptStream)
            {
                // Encrypted packets are rewound and copied into a new RC4 buffer, so decryption
                // happens on the copy and the received buffer is left as it was.
                tempBuffer = Buffer.Create(PackageType.RC4);
                buffer.BeginReading(0);
                buffer.CopyTo(tempBuffer);
            }

            if (tempBuffer != null)
            {
                System.IO.BinaryReader temp = tempBuffer.PreHandleBuffer(mTcp._type);
                short packetId = NetUtils.SwapInt16(temp.ReadInt16());

                ret = PreHandleMessage(packetId, temp);
            }
            else
            {
                ret = false;
            }

            return ret;
        }

        private bool PreHandleMessage(short packetid, System.IO.BinaryReader reader)
        {
            bool result = true;
            
            // The outer packet ID is reported to the resend manager before any message is handled,
            // even if handling later fails.
            _resendMgr.GetResponse(packetid);

            // The body is a run of sub-messages, each a big-endian 2-byte length, a 2-byte ID and
            // then length - 2 payload bytes. For example, a length of 10 means the ID plus 8
            // protobuf bytes. The loop continues while at least 4 bytes remain.
            while (reader.BaseStream.Position + BufferConst.Head4 <= reader.BaseStream.Length)
            {
                short reqlen = NetUtils.SwapInt16(reader.ReadInt16());
                if (reqlen > 0)
                {
                    short nextPacketId = NetUtils.SwapInt16(reader.ReadInt16());
                    byte[] temp = null;
                    try
                    {
                        NetMessage netMessage = NetMessageManager.getMessage(nextPacketId);
                        if (reqlen > BufferConst.Head2)
                        {
                            // A sub-message's payload is read even when no handler is registered,
                            // so the next length is still read from the right place.
                            temp = reader.ReadBytes(reqlen - BufferConst.Head2);//打包协议去掉ID
                        }

                        if (netMessage != null)
                        {
                            object o = null;
                            if (reqlen > BufferConst.Head2)
                            {
                                using (MemoryStream send = new MemoryStream(temp))
                                {
                                    Type msgType = PbMapping.getPbType(nextPacketId);
                                    o = ProtoBuf.Serializer.NonGeneric.Deserialize(msgType, send);

                                    netMessage.msgHandler.Invoke(netMessage.obj, new object[] { o });
                                }
                            }
                            else
                            {
                                temp = new byte[] { };
                                using (MemoryStream send = new MemoryStream(temp))
                                {
                                    Type msgType = PbMapping.getPbType(nextPacketId);
                                    // A length of exactly 2 means no payload, so the handler gets
                                    // a new default instance of the mapped type instead of null.
                                    o = Activator.CreateInstance(msgType);

                                    netMessage.msgHandler.Invoke(netMessage.obj, new object[] { o });
                                }
                            }

                        }
                        else
                        {
                            // An unregistered ID makes the overall result false, but the remaining
                            // sub-messages are still handled.
                            result = false;
                        }
                    }
                    catch (Exception e)
                    {

                        if (temp != null)
                        {
                            string b = "";
                            for (int i = 0; i < temp.Length; i++)
                            {
                                b += temp[i].ToString();
                            }
                        }
                        // Any deserialization or handler exception stops the loop, and the
                        // sub-messages after it are dropped.
                        break;
                    }
                }
            }

            return result;
        }

        public void BackToLogin(int param)
        {
        }

    }
}

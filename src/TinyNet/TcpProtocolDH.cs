/*
 * Runs a Diffie-Hellman exchange when the TCP connection opens and turns the shared secret into an
 * RC4 key. TCPConnected takes the key pair cached in GameNetManager for this client type, or makes
 * one and caches it, then sends the public key. HandShake reads the first queued reply. On code 1
 * it derives the key and marks the connection Connected.
 */
using System;
using UnityEngine;
using System.IO;
using Object = System.Object;
using Random = System.Random;

namespace TinyNet
{
    public class DH64Pair
    {
        public ulong publickey;
        public ulong privatekey;
    }

    public class TcpProtocolDH : TcpProtocol
    {
        /// <summary>
        /// HandShake reads clientPrivate, so TCPConnected must set it first.
        /// </summary>
        ulong clientPrivate;
        ulong clientPublic;
        DH64 dh;

        public TcpProtocolDH(ClientType t, Action cb = null) : base(t,cb) { }

        protected override void TCPConnected()
        {
            stage = Stage.Verifying;
            StartReceiving();
            mOut.Clear();
            mIn.Clear();

            // Null means no pair is cached yet for this client type.
            DH64Pair dh64PubPri = GameNetManager.GetDH64Pair(_type);
            if (dh == null)
            {
                dh = new DH64();
            }
            if (dh64PubPri == null)
            {
                dh.KeyPair(out clientPrivate, out clientPublic);
                dh64PubPri = new DH64Pair();
                dh64PubPri.privatekey = clientPrivate;
                dh64PubPri.publickey = clientPublic;
                GameNetManager.SetDH64Pair(_type, dh64PubPri);
                if (_type == ClientType.Game)
                {
                    // A later Fight connection then reuses the Game pair.
                    GameNetManager.SetDH64Pair(ClientType.Fight, dh64PubPri);
                }
            }
            else
            {
                clientPrivate = dh64PubPri.privatekey;
                clientPublic = dh64PubPri.publickey;
            }
            mBuffer = Buffer.Create();
            BinaryWriter writer3 = mBuffer.BeginWriting(false);
            // 9 is the payload length: one conntype byte plus eight public-key bytes.
            writer3.Write(NetUtils.SwapInt32(9));
            writer3.Write((byte) 1);//conntype
            writer3.Write(NetUtils.SwapUInt64(clientPublic));
            SendTcpPacket(mBuffer, true);
            mBuffer = null;
        }

        protected override void HandShake()
        {
            Buffer buffer;
            lock (mIn) buffer = mIn.Dequeue();

            BinaryReader reader = buffer.BeginReading();
            byte code = reader.ReadByte();
            // Any other code leaves stage at Verifying and sets no key.
            if (code == 1)
            {
                ulong serverPublic = NetUtils.SwapUInt64(reader.ReadUInt64());
                ulong secret = dh.Secret(clientPrivate, serverPublic);
                // The secret goes through SwapUInt64 before hashing, so SHA-256 sees the swapped
                // byte order rather than BitConverter's native one.
                byte[] secretBytes = BitConverter.GetBytes(NetUtils.SwapUInt64(secret));
                byte[] rc4Key = new System.Security.Cryptography.SHA256Managed().ComputeHash(secretBytes);

                if (_type == ClientType.Fight)
                    NetBufferRc4.RC4Fight = rc4Key;
                else
                    NetBufferRc4.RC4Key = rc4Key;

                stage = Stage.Connected;
                if (connectedCallback != null)
                    connectedCallback();
            }
        }
    }
}

/*
 * Tracks reliability over UDP using 16-bit sequence numbers that wrap at max_sequence. PacketSent
 * stamps each outgoing packet with local_sequence and queues it until acknowledged. PacketReceived
 * records incoming sequences, from which GenerateAckBits builds a 32-bit field of recent receipts
 * relative to remote_sequence. ProcessAck uses the peer's ack and bits to move confirmed packets
 * out of the pending queue and smooth the round-trip time. Update must run each frame: it clears
 * the previous frame's acks, ages every queued entry by deltaTime and drops entries older than
 * rtt_maximum, counting dropped pending packets as lost.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TinyNet
{
    public class PacketData
    {
        public UInt16 sequence;         // packet sequence number
        /// <summary>
        /// Starts at 0 and grows by deltaTime in AdvanceQueueTime, so it is an age in seconds once
        /// queued.
        /// </summary>
        public float time;              // time offset since packet was sent or received (depending on context)
        public int size;                // packet size in bytes
    }

    /// <summary>
    /// UDP可靠传输方法
    /// </summary>
    public class NetReliable
    {
        UInt16 max_sequence;              // sequence number wrap around (eg. 255+1 = 0)
        UInt16 local_sequence;            // local sequence number for most recently sent packet
        UInt16 remote_sequence;           // remote sequence number for most recently received packet

        UInt32 sent_packets;              // total number of packets sent
        UInt32 recv_packets;              // total number of packets received
        UInt32 lost_packets;              // total number of packets lost
        UInt32 acked_packets;             // total number of packets acked

        float sent_bandwidth;             // approximate sent bandwidth over the last second
        float acked_bandwidth;            // approximate acked bandwidth over the last second
        float rtt;                        // estimated round trip time
        float rtt_maximum;                // maximum expected round trip time (hard coded to five seconds)

        /// <summary>
        /// Filled by ProcessAck and cleared at the start of each Update, so it only holds acks from
        /// the current frame.
        /// </summary>
        TYList<uint> acks;                // acks to be sent to remote endpoint
        PacketQueue sentQueue;            // sequence numbers of packets we have sent but not yet received an ack for
        PacketQueue pendingAckQueue;      // sent packets which have not been acked yet
        PacketQueue receivedQueue;        // received packets for determining acks to send
        PacketQueue ackedQueue;           // acked packets for sent bandwidth tracking

        public ushort LocalSequence {
            get { return local_sequence; }
        }

        public ushort RemoteSequence {
            get { return remote_sequence; }
        }
        //最多收集64个无序接收回来的包，用于存储与检查之前接收顺序是否正确
        private int maxreceivecount = 64;

        public NetReliable(UInt16 maxSequence = UInt16.MaxValue)
        {
            max_sequence = maxSequence;//65535
            acks = new TYList<UInt32>();
            sentQueue = new PacketQueue(maxreceivecount);
            pendingAckQueue = new PacketQueue(maxreceivecount);
            receivedQueue = new PacketQueue(maxreceivecount);
            ackedQueue = new PacketQueue(maxreceivecount);
            Reset();
        }

        public void Reset()
        {
            local_sequence = 0;
            remote_sequence = 0;

            sentQueue.Clear();
            receivedQueue.Clear();
            pendingAckQueue.Clear();
            ackedQueue.Clear();

            sent_packets = 0;
            recv_packets = 0;
            lost_packets = 0;
            acked_packets = 0;

            sent_bandwidth = 0.0f;
            acked_bandwidth = 0.0f;

            rtt = 0.0f;
            rtt_maximum = 5.0f;
        }

        public float RTT
        {
            get
            {
                return rtt;
            }
        }

        /// <summary>
        /// Returns 0 before anything has been sent, avoiding a division by zero. Otherwise 3 lost
        /// of 60 sent gives 0.05.
        /// </summary>
        public float LostPacketRatio()
        {
            if (sent_packets == 0)
            {
                return 0f;
            }
            return (float)lost_packets / (float)sent_packets;
        }

        public void PacketSent(int size)
        {
            PacketData data = new PacketData();
            // The packet gets the current sequence, which BeginSend in NetReliableUdp has already
            // written into the header, and the counter then advances.
            data.sequence = local_sequence;
            data.time = 0;
            data. size = size;
            sentQueue.Add(data);
            pendingAckQueue.Add(data);
            sent_packets++;
            local_sequence++;
            // ushort already wraps 65535 to 0 by itself; this check matters for smaller limits,
            // where 255 + 1 = 256 resets to 0.
            if (local_sequence > max_sequence)
            {
                local_sequence = 0;
            }
        }

        public void PacketReceived(UInt16 sequence, int size)
        {
            // Counted before the duplicate check, so duplicates still increase recv_packets.
            recv_packets++;

            if (receivedQueue.Exists(sequence))
            {
                return;
            }

            PacketData data = new PacketData();
            data.sequence = sequence;
            data.time = 0.0f;
            data.size = size;

            receivedQueue.InsertSorted(data, max_sequence);

            // Once the queue reaches 64, its oldest entry is dropped.
            if (receivedQueue.Count >= maxreceivecount)
            {
                receivedQueue.PopFront();
            }

            // remote_sequence only moves forward in wrapped order, so a late packet does not pull
            // it back.
            if (SequenceMoreRecent(sequence, remote_sequence, max_sequence))
            {
                remote_sequence = sequence;
            }
        }

        public UInt32 GenerateAckBits()
        {
            return GenerateAckBits(RemoteSequence, receivedQueue, max_sequence);
        }

        public void ProcessAck(UInt16 ack, UInt32 ack_bits)
        {
            Process_Ack(ack, ack_bits, pendingAckQueue, ackedQueue, acks, ref acked_packets, ref rtt, max_sequence);
        }

        public void Update(float deltaTime)
        {
            acks.Clear();
            AdvanceQueueTime(deltaTime);
            UpdateQueues();
        }

        public void Validate()
        {
            sentQueue.VerifySorted(max_sequence);
            receivedQueue.VerifySorted(max_sequence);
            pendingAckQueue.VerifySorted(max_sequence);
            ackedQueue.VerifySorted(max_sequence);
        }

        /// <summary>
        /// //s1与s2比较接收的先后顺序
        /// </summary>
        public static bool SequenceMoreRecent(UInt16 s1, UInt16 s2, UInt16 maxSequence)
        {
            // Newer means ahead by at most half the range, allowing for wrap. With max 65535 (half
            // 32767), 5 is newer than 65530 because 65530 - 5 > 32767, and 100 is newer than 90.
            // Equal values are never newer.
            return (s1 > s2) && (s1 - s2 <= maxSequence / 2) || (s2 > s1) && (s2 - s1 > maxSequence / 2);
        }

        //sequence与ack相差多少 用于判断ack31中哪些
        public static int BitIndexForSequence(UInt16 sequence, UInt16 ack, UInt16 maxSequence)
        {
            // Distance below ack minus one, so the packet just before ack maps to bit 0. With ack
            // 100, sequence 99 gives 0 and 68 gives 31. After a wrap, ack 2 and sequence 65534
            // (max 65535) give 2 + 1 = 3.
            int dis;
            if (sequence > ack)
            {
                dis = ack + (maxSequence - sequence); 
            }
            else
            {
                dis = (ack - 1) - sequence;
            }
            return dis;
        }

        /// <summary>
        /// //ack位生成与传输
        /// 生成另一端最后31个接收到的包的签收信息，用于另一端check自己最后一次发送的消息是否成功.
        /// 因为接收时是非持续性的，但将数值压缩到了一个32位的位中，位序号代表与ack的序号差,值代表是否接收成功
        /// </summary>
        /// <param name="ack">上次接收到的自身消息seq</param>
        /// <param name="receiveQueue">按前后关系排序，此queue中存放最近收到的包裹，取最后32个</param>
        /// <param name="maxSequence"></param>
        /// <returns>checlack位，用于对比准备发送的包是否符合</returns>
        public static UInt32 GenerateAckBits(ushort ack, PacketQueue receiveQueue, ushort maxSequence)
        {
            UInt32 ack_bits = 0;
            // Looks at up to 32 entries before the last one in the sorted queue; negative indices
            // are skipped. With ack 100 and a queue of 97, 98, 99, 100, the loop covers 97 to 99,
            // setting bits 2, 1 and 0, so the result is 7.
            for (int i = receiveQueue.Count - 33; i < receiveQueue.Count - 1; ++i)
            {
                if (i < 0) continue;
                int bitIndex = BitIndexForSequence(receiveQueue[i].sequence, ack, maxSequence);
                if (bitIndex <= 31)
                {
                    ack_bits |= (1U << bitIndex);
                }
            }
            return ack_bits;
        }

        /// <summary>
        /// 确认最新包ack
        /// </summary>
        /// <param name="ack">check时，最新收到的对方信息消息编号</param>
        /// <param name="ack_bits">对方签收信息与自身发送时的对比</param>
        /// <param name="pendPacketQueue">存放自己最近发送的包，用于生成ack对比签收</param>
        /// <param name="ackQueue">存放check成功的包</param>
        /// <param name="acks">将check成功的包存入acks中，以便交给上层使用</param>
        /// <param name="acked_packets">统计用</param>
        /// <param name="rtt">计算往返延迟</param>
        /// <param name="maxSequence">序号回绕的最大值</param>
        public static void Process_Ack(UInt16 ack, UInt32 ack_bits, PacketQueue pendPacketQueue, PacketQueue ackQueue, TYList<UInt32> acks, ref UInt32 acked_packets, ref float rtt, ushort maxSequence)
        {
            if (pendPacketQueue.Empty())
            {
                return;
            }

            int i = 0;
            while (i < pendPacketQueue.Count)
            {
                bool acked = false;
                PacketData data = pendPacketQueue[i];
                // A pending packet equal to ack is confirmed directly. Older ones are confirmed
                // through their bit, and newer ones stay pending.
                if (data.sequence == ack)
                {
                    acked = true;
                }
                else if (!SequenceMoreRecent(data.sequence, ack, maxSequence))  //自身发送的包是否比另一端收到的包更久远
                {
                    int bitIndex = BitIndexForSequence(data.sequence, ack, maxSequence);
                    // A packet more than 32 behind the ack cannot be confirmed and stays pending
                    // until UpdateQueues times it out.
                    if (bitIndex <= 31)
                    {
                        acked = ((ack_bits >> bitIndex) & 1) == 1;  //通过位运算判断
                    }
                }

                if (acked)
                {
                    // Moves rtt a tenth of the way toward this packet's age: an rtt of 0.2 and an
                    // age of 0.3 give 0.21.
                    rtt += (data.time - rtt) * 0.1f;         //类似于低通滤波，剔除杂波，使当前延迟尽可能平滑
                    ackQueue.InsertSorted(data, maxSequence);
                    acks.Add(data.sequence);
                    acked_packets++;
                    pendPacketQueue.Remove(data);
                }
                else
                {
                    // i only advances for packets left in the queue.
                    i++;
                }
            }
        }

        /// <summary>
        /// 前移时间
        /// </summary>
        protected void AdvanceQueueTime(float deltaTime)
        {
            //sentQueue和receivedQueue过了一帧之后，并未剔除
            for (int i = 0; i < sentQueue.Count; i++)
            {
                sentQueue[i].time += deltaTime;
            }

            for (int i = 0; i < receivedQueue.Count; i++)
            {
                receivedQueue[i].time += deltaTime;
            }

            //这两个用来确认签收
            for (int i = 0; i < pendingAckQueue.Count; i++)
            {
                pendingAckQueue[i].time += deltaTime;
            }

            for (int i = 0; i < ackedQueue.Count; i++)
            {
                ackedQueue[i].time += deltaTime;
            }
        }

        /// <summary>
        /// 更新缓存队列
        /// </summary>
        protected void UpdateQueues()
        {
            const float epsilon = 0.001f;
            // Sent and pending entries expire just after rtt_maximum (5 s); acked entries are kept
            // for twice that.
            while (sentQueue.Count > 0 && sentQueue.Head().time > (rtt_maximum + epsilon))
            {
                sentQueue.PopFront();
            }

            while (ackedQueue.Count > 0 && ackedQueue.Head().time > (rtt_maximum * 2 - epsilon))
            {
                ackedQueue.PopFront();
            }

            //超时更新缓存队列，假设与上一次连接失败，但还有消息包占用内存，则当超时时，想要将未受到ack认定的包从缓存队列中删除
            //PendingAck是专门测试签收的queue，里面存储发送但是没有进一步签收的包
            //当距离上次push不一会就过了超时时间的话，直接删除
            while (pendingAckQueue.Count > 0 && pendingAckQueue.Head().time > (rtt_maximum + epsilon))
            {
                // Entries with sequence 0 are dropped without being counted as lost.
                if (pendingAckQueue.Head().sequence > 0)
                {
                    lost_packets++;
                }

                pendingAckQueue.PopFront();
            }
        }

        /// <summary>
        /// Sums sizes over the rtt_maximum window and converts to kilobits per second. For example,
        /// 5000 bytes in the sent queue gives 5000 / 5 = 1000 bytes/s, and × 8 / 1000 gives 8. Only
        /// acked entries at least rtt_maximum old are counted.
        /// </summary>
        protected void UpdateStatus()
        {
            int sentBytesPerSecond = 0;
            for (int i = 0; i < sentQueue.Count; ++i)
            {
                sentBytesPerSecond += sentQueue[i].size;
            }

            int ackedPackets = 0;
            int ackedBytesPerSecond = 0;
            for (int i = 0; i < ackedQueue.Count; ++i)
            {
                if (ackedQueue[i].time >= rtt_maximum)
                {
                    ackedPackets++;
                    ackedBytesPerSecond += ackedQueue[i].size;
                }
            }
            sentBytesPerSecond = (int)(sentBytesPerSecond / rtt_maximum);

            ackedBytesPerSecond = (int)(ackedBytesPerSecond / rtt_maximum);

            sent_bandwidth = sentBytesPerSecond * (8 / 1000.0f) ;

            acked_bandwidth = ackedBytesPerSecond * (8 / 1000.0f) ;
        }
    }
}

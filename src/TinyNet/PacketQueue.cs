/*
 * Keeps PacketData in the base list's dataSet array, ordered by NetReliable.SequenceMoreRecent, so
 * a sequence that wrapped past maxSequence still sorts after the older ones. InsertSorted places
 * each packet and VerifySorted checks the order. Exists lets a caller skip a sequence that is
 * already queued.
 */
using System;

namespace TinyNet
{
    /// <summary>
    /// Packets kept in sequence order, oldest first, with wrap-around at maxSequence.
    /// </summary>
    public class PacketQueue : TYList<PacketData>
    {
        public PacketQueue(int capacity)
        {
            if (capacity > 0)
            {
                dataSet = new PacketData[capacity];
            }
        }

        public bool Exists(UInt16 sequence)
        {
            for (int i = 0; i < _count; i++)
            {
                if (dataSet[i].sequence == sequence)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// An empty queue, a packet older than the head and a packet newer than the tail take the
        /// quick paths; otherwise p goes before the first entry more recent than it. A sequence
        /// equal to the head's is not more recent, so such a duplicate lands at the front.
        /// </summary>
        public void InsertSorted(PacketData p, UInt16 maxSequence)
        {
            if (Empty())
            {
                Add(p);
            }
            else if (!NetReliable.SequenceMoreRecent(p.sequence, Head().sequence, maxSequence))
            {
                Insert(0, p);
            }
            else if (NetReliable.SequenceMoreRecent(p.sequence, Tail().sequence, maxSequence))
            {
                Add(p);
            }
            else
            {
                for (int i = 0; i < _count; i++)
                {
                    if (NetReliable.SequenceMoreRecent(dataSet[i].sequence, p.sequence, maxSequence))
                    {
                        Insert(i, p);
                        break;
                    }
                }
            }
        }

        public void VerifySorted(UInt16 maxSequence)
        {
            for (int i = 1; i < _count; i++)
            {
                if (!NetReliable.SequenceMoreRecent(dataSet[i].sequence, dataSet[i - 1].sequence, maxSequence))
                {
                    throw new InvalidOperationException("PacketQueue out of order at " + i + ": " + dataSet[i - 1].sequence + " then " + dataSet[i].sequence);
                }
            }
        }
    }
}

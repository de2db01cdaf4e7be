/*
 * Each method reverses the bytes only when BitConverter reports a little-endian host, and
 * otherwise returns the value unchanged. On such a host SwapUInt16(0x0102) gives 0x0201. SwapInt32
 * turns a TCP length prefix of 00 00 00 05, read by BitConverter as 0x05000000, back into 5.
 */
using System;
using System.Buffers.Binary;

namespace TinyNet
{
    /// <summary>
    /// Converts between host order and the network's big-endian order (the same call both ways).
    /// </summary>
    public static class NetUtils
    {
        public static Int16 SwapInt16(Int16 v)
        {
            return BitConverter.IsLittleEndian ? BinaryPrimitives.ReverseEndianness(v) : v;
        }

        public static UInt16 SwapUInt16(UInt16 v)
        {
            return BitConverter.IsLittleEndian ? BinaryPrimitives.ReverseEndianness(v) : v;
        }

        public static Int32 SwapInt32(Int32 v)
        {
            return BitConverter.IsLittleEndian ? BinaryPrimitives.ReverseEndianness(v) : v;
        }

        public static UInt32 SwapUInt32(UInt32 v)
        {
            return BitConverter.IsLittleEndian ? BinaryPrimitives.ReverseEndianness(v) : v;
        }

        public static UInt64 SwapUInt64(UInt64 v)
        {
            return BitConverter.IsLittleEndian ? BinaryPrimitives.ReverseEndianness(v) : v;
        }
    }
}

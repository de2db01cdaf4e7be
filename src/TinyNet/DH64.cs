/*
 * 64-bit Diffie-Hellman: KeyPair draws a random private key and its public key, and Secret raises
 * the peer's public key to one's own private key, so both sides get the same value.
 */
using System;
using System.Security.Cryptography;

namespace TinyNet
{
    /// <summary>
    /// 64-bit Diffie-Hellman: prime P = 2^64 - 59, generator G = 5. Public = G^private mod P,
    /// secret = otherPublic^private mod P.
    /// </summary>
    public class DH64
    {
        public const ulong P = 0xFFFFFFFFFFFFFFC5UL;
        public const ulong G = 5;

        public void KeyPair(out ulong privateKey, out ulong publicKey)
        {
            byte[] bytes = new byte[8];
            // Keys 0 and 1 are drawn again, because they would give a public key of 1 or of G
            // itself.
            do
            {
                RandomNumberGenerator.Fill(bytes);
                privateKey = BitConverter.ToUInt64(bytes, 0);
            }
            while (privateKey < 2);
            publicKey = PowMod(G, privateKey);
        }

        public ulong Secret(ulong privateKey, ulong otherPublic)
        {
            return PowMod(otherPublic, privateKey);
        }

        static ulong PowMod(ulong b, ulong e)
        {
            // UInt128 keeps the product of two values below P from overflowing; for example, e = 5
            // (binary 101) multiplies in x and x^4.
            UInt128 result = 1UL;
            UInt128 x = b % P;
            while (e > 0)
            {
                if ((e & 1) == 1)
                {
                    result = result * x % P;
                }
                x = x * x % P;
                e >>= 1;
            }
            return (ulong)result;
        }
    }
}

/*
 * The constructor runs the RC4 key schedule into S, and Crypt then XORs each byte with the next
 * keystream byte, stepping i and j. Read and Write share that one state, so the nth byte passed
 * through either call, counted across both, uses the nth keystream byte. The other members forward
 * to the base stream.
 */
using System;
using System.IO;

namespace TinyNet
{
    /// <summary>
    /// RC4 over another stream: Write encrypts into it, Read decrypts from it. Each instance starts
    /// a fresh keystream from the key; a null or empty key passes bytes through unchanged.
    /// </summary>
    public class RC4Stream : Stream
    {
        readonly Stream mBase;
        readonly byte[] S = new byte[256];
        readonly bool mPlain;
        /// <summary>
        /// Keystream positions, kept between calls so that successive chunks continue one stream.
        /// </summary>
        int i;
        int j;

        public RC4Stream(Stream baseStream, byte[] key)
        {
            mBase = baseStream;
            mPlain = key == null || key.Length == 0;
            if (mPlain)
            {
                return;
            }
            for (int k = 0; k < 256; k++)
            {
                S[k] = (byte)k;
            }
            int jj = 0;
            for (int k = 0; k < 256; k++)
            {
                // In the key schedule the key repeats over the 256 swaps, so a 16-byte key is used
                // 16 times in turn.
                jj = (jj + S[k] + key[k % key.Length]) & 0xFF;
                byte t = S[k];
                S[k] = S[jj];
                S[jj] = t;
            }
        }

        void Crypt(byte[] data, int offset, int count)
        {
            if (mPlain)
            {
                return;
            }
            for (int k = offset; k < offset + count; k++)
            {
                i = (i + 1) & 0xFF;
                j = (j + S[i]) & 0xFF;
                byte t = S[i];
                S[i] = S[j];
                S[j] = t;
                data[k] ^= S[(S[i] + S[j]) & 0xFF];
            }
        }

        /// <summary>
        /// Only the n bytes actually read are decrypted, so a short read advances the keystream by
        /// n, not by count.
        /// </summary>
        public override int Read(byte[] buffer, int offset, int count)
        {
            int n = mBase.Read(buffer, offset, count);
            Crypt(buffer, offset, n);
            return n;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            // Encrypts a copy so the caller's buffer keeps its plaintext.
            byte[] temp = new byte[count];
            Array.Copy(buffer, offset, temp, 0, count);
            Crypt(temp, 0, count);
            mBase.Write(temp, 0, count);
        }

        /// <summary>
        /// Seeking moves only the base stream; i, j and S keep their place.
        /// </summary>
        public override long Seek(long offset, SeekOrigin origin)
        {
            return mBase.Seek(offset, origin);
        }

        public override void SetLength(long value)
        {
            mBase.SetLength(value);
        }

        public override void Flush()
        {
            mBase.Flush();
        }

        public override bool CanRead
        {
            get { return mBase.CanRead; }
        }

        public override bool CanSeek
        {
            get { return mBase.CanSeek; }
        }

        public override bool CanWrite
        {
            get { return mBase.CanWrite; }
        }

        public override long Length
        {
            get { return mBase.Length; }
        }

        public override long Position
        {
            get { return mBase.Position; }
            set { mBase.Position = value; }
        }
    }
}

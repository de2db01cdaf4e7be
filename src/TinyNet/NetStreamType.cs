namespace TinyNet
{
    /// <summary>
    /// The byte after a TCP frame's length prefix: whether the rest of the frame is RC4-encrypted.
    /// </summary>
    public class NetStreamType
    {
        public const byte NonEncryptStream = 0;
        public const byte EncryptStream = 1;
    }
}

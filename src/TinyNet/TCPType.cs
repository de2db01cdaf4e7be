/*
 * Two TCP kinds, Normal and DH64, numbered 0 and 1.
 */
namespace TinyNet
{
    public enum TCPType
    {
        Normal,
        DH64,
    }
}

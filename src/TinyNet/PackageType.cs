/*
 * Two package kinds, Normal and RC4, numbered 0 and 1.
 */
namespace TinyNet
{
    public enum PackageType
    {
        Normal,
        RC4,
    }
}

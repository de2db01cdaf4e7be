/*
 * A delegate with no parameters and no result, for plain notifications.
 */
namespace DX
{
    public delegate void DXCallBack();
}

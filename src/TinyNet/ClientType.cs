/*
 * Which connection a message goes over; the models shown here all send on Game.
 */
namespace TinyNet
{
    public enum ClientType
    {
        GateWay,
        Game,
        Fight,
        Watch,
    }
}

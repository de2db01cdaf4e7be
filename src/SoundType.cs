/// <summary>
/// The two sound categories; MUSIC is 0 and EFFECT is 1 by declaration order.
/// </summary>
public enum SoundType
{
    MUSIC,
    EFFECT
}

/// <summary>
/// A sound's ducking, parsed from config_sound.lower_param: while it plays, sounds of table type
/// `type` (-1: every other sound) fade to `scale` times their volume over fade_out seconds, and
/// back over fade_in.
/// </summary>
public class LowerParam
{
    public int type;
    public float scale;
    public float fade_out;
    public float fade_in;
}

using System;

/// <summary>
/// Sound row keyed by ID; lower_param is JSON for LowerParam, parsed into lowerP on first use.
/// </summary>
[Serializable]
public class config_sound
{
    public int ID;
    public string Name;
    public int type;
    public float Volume;
    public bool IsLoop;
    public float Delay;
    public float FadeInTime;
    public float FadeOutTime;
    public string lower_param;
    [NonSerialized]
    public LowerParam lowerP;
}

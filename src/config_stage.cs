using System;

/// <summary>
/// Stage row; tip is the boss id announced when the stage starts (0 for none).
/// </summary>
[Serializable]
public class config_stage
{
    public int id;
    public int wave_id;
    public int wave_level;
    public int tip;
    public int ui_new_tip;
    public string ui_sign;
}

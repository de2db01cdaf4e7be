using System;

/// <summary>
/// Loading tip row; type is a bit mask and each cods entry is a [min, max] level id range.
/// </summary>
[Serializable]
public class config_tips
{
    public int id;
    public int type;
    public int[][] cods;
    public string des;
}

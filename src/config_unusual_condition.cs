using System;

/// <summary>
/// Abnormal state row; condition names a UCondition type and cparam holds its comma-separated
/// parameters. global 1 applies it to every battler.
/// </summary>
[Serializable]
public class config_unusual_condition
{
    public int id;
    public int bit;
    public int global;
    public int eff_id;
    public string[] condition;
    public string[] cparam;
}

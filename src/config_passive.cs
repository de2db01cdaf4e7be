using System;

/// <summary>
/// Passive skill row. Each stat is [add, ratio]; condition and effect name PCondition and PEffect
/// types, with one comma-separated parameter string each.
/// </summary>
[Serializable]
public class config_passive
{
    public int id;
    public string des;
    public int init;
    public int revert;
    public int team_sync;
    public int condition_flag;
    public string[] condition;
    public string[] cparams;
    public string[] effect;
    public string[] eparams;
    public int[] hp;
    public int[] attack;
    public int[] attack_speed;
    public int[] defense;
    public int[] cri_ratio;
    public int[] cri_damage;
    public int[] ten;
    public int[] hp_recover;
    public int[] pen;
    public int[] move_speed;
    public int[] miss_ratio;
}

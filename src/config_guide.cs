using System;

/// <summary>
/// Guide step row; coditions and exce name ICondition and IExec types, with one parameter list
/// per condition.
/// </summary>
[Serializable]
public class config_guide
{
    public int id;
    public int group_id;
    public int[] next_id;
    public string[] coditions;
    public string[][] cods_param;
    public string exce;
    public string[] exce_param;
}

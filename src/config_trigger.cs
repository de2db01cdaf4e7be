using System;

/// <summary>
/// Level trigger row; conditions and execute name ICondition and IExec types. times -1 means
/// unlimited, condition_type 1 means all conditions must hold.
/// </summary>
[Serializable]
public class config_trigger
{
    public int id;
    public int pre_trigger;
    public int times;
    public float interval;
    public int condition_type;
    public string[] conditions;
    public string[][] conditions_param;
    public string execute;
    public string[] execute_param;
}

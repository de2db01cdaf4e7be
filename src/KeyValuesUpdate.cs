/// <summary>
/// A name and content pair that cannot change after construction. BaseView sends one with the view
/// name and 1 or 0 when a view opens or closes.
/// </summary>
public class KeyValuesUpdate {
    string _Key;
    object _Values;
    ///<summary>
    ///消息名
    ///</summary>
    public string Key {
        get { return _Key; }
    }

    ///<summary>
    ///消息内容
    ///</summary>
    public object Values {
        get { return _Values; }
    }

    ///<summary>
    ///create实例
    ///</summary>
    public KeyValuesUpdate(string key, object valueObj) {
        _Key = key;
        _Values = valueObj;
    }
}



/// <summary>
/// Listeners match on the string value, not on the constant's name. WearEquip, for example, is sent
/// as "ResetCurSelectEquipID".
/// </summary>
public class AllMessageName
{
    /// <summary>
    /// 当前主角武将配置发生变化
    /// </summary>
    public const string CurMainShipConfig = "CurMainShipConfig";

    /// <summary>
    /// 装备类型
    /// </summary>
    public const string TypeOfEquipment = "TypeOfEquipment";

    /// <summary>
    /// 装备穿戴
    /// </summary>
    public const string WearEquip = "ResetCurSelectEquipID";

    /// <summary>
    /// 获取可分解武将
    /// </summary>
    public const string GetDecomposeItem = "GetDecomposeItem";

    /// <summary>
    /// 计算装备全属性叠加
    /// </summary>
    public const string SendCalEquipmentFinalPower = "SendCalEquipmentFinalPower";

    /// <summary>
    /// 获取装备全属性叠加
    /// </summary>
    public const string GetCalEquipmentFinalPower = "GetCalEquipmentFinalPower";

    /// <summary>
    /// 打开公告界面
    /// </summary>
    public const string OpenNotice = "OpenNotice";

    /// <summary>
    /// 初始化公告界面标签
    /// </summary>
    public const string InitNotice = "InitNotice";

    public const string ItemChange = "ItemChange";

    public const string EmailChange = "EmailChange";

    public const string EventChange = "EventChange";
}

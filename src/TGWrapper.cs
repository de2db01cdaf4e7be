using System.Collections.Generic;
using ThinkingAnalytics;


/// <summary>
/// Static pass-through to ThinkingAnalyticsAPI with no error handling of its own. Exceptions reach
/// the caller.
/// </summary>
public class TGWrapper
{

    // 登录TG账户
    // A 账号 ID， 用于唯一标识一个账号。
    public static void SetAccountLogin(string uid)
    {
        ThinkingAnalyticsAPI.Login(uid);
    }

    // 退出登录TG账户
    //账号退出登录，此后 track 数据时公共属性不再添加该账户设置的 #acount_id
    public static void AccountLogout()
    {
        ThinkingAnalyticsAPI.Logout();
    }

    // 自定义事件
    // A-自定义事件名
    // properties-自定义事件属性
    public static void TrackEvent(string eventname,Dictionary<string,object> properties)
    {
        // When properties is null, the property-less Track overload is used instead of passing
        // null.
        if (properties != null)
            ThinkingAnalyticsAPI.Track(eventname, properties);
        else
            ThinkingAnalyticsAPI.Track(eventname);
    }

    // 设置事件公共属性
    //公共属性指会添加到所有 track 接口的属性，通常是一些游戏中固定的属性，比如服务器、渠道ID等，建议设置公共属性，这样可以方便的进行事件相关性分析。
    // properties - 需要被添加为公共属性的事件属性 以新的同名属性覆盖（公共属性会被 track 中传入的同名属性覆盖）

    public static void SetEventSuperProperties(Dictionary<string, object> properties)
    {
        // Same-named properties passed to Track override these super properties.
        ThinkingAnalyticsAPI.SetSuperProperties(properties);
    }

    public static void SetEventDynamicProperties(IDynamicSuperProperties properties)
    {
        ThinkingAnalyticsAPI.SetDynamicSuperProperties(properties);
    }

    //设置用户属性
    // properties-以 JSONObject 对象上传的用户属性. 以已有的同名参数覆盖 不可编辑事件预置属性，否则上传异常
    public static void SetUserProperties(Dictionary<string, object> properties)
    {
        ThinkingAnalyticsAPI.UserSet(properties);
    }

    //设置用户属性（移动）
    //每个属性设置一次，如果属性已存在了则不进行修改。
    public static void SetUserPropertiesOnce(Dictionary<string, object> properties)
    {
        ThinkingAnalyticsAPI.UserSetOnce(properties);
    }

    // 用户属性修改增加，此方法只能传递 number 类型的参数
    public static void SetUserPropertiesAdd(Dictionary<string, object> properties)
    {
        ThinkingAnalyticsAPI.UserAdd(properties);
    }
}

/*
 * Turns game actions into analytics calls. Each public method packs its arguments into a fresh
 * string-keyed dictionary under TGPropertiesDefine keys and hands it, with a TGEventDefine name,
 * to TGWrapper, which forwards it to ThinkingAnalyticsAPI. Shared state lives in static fields.
 * TGChannel is filled from the SDK config by TinySDKInterface.GetSDKConfig and read by
 * SetCommonProperties. CoinChannel is set before a currency change and consumed by GetCoin or
 * UseCoin. Calling Login and then SetCommonProperties before other events lets later events carry
 * the account plus the server, channel and role super properties.
 */
using System;
using System.Collections.Generic;
using ThinkingAnalytics;

public class TGInterface : Singleton<TGInterface>
{
    /// <summary>
    /// Reason code for the next currency change. GetCoin and UseCoin read it and then reset it to
    /// 0, so it has to be set again before each of those calls.
    /// </summary>
    public static int CoinChannel;  // 获得货币或者消耗货币（原因）
    /// <summary>
    /// Sent both as a super property and as a user property. It stays 0 until GetSDKConfig parses
    /// it from the refer string.
    /// </summary>
    public static int TGChannel;
    public static int SubTGChannel;

    // 注册
    public void Register(int creattime)
    {
        // The event is tracked before the try block, so it is sent even if setting the property
        // throws.
        TGWrapper.TrackEvent(TGEventDefine.register, null);
        try
        {
            // Set-once semantics: a repeated Register call keeps the first register_time.
            // creattime is treated as seconds since the Unix epoch and converted to a local
            // DateTime.
            TGWrapper.SetUserPropertiesOnce(
                new Dictionary<string, object> { 
                   { TGPropertiesDefine.register_time, ConvertDateTime(creattime)} ,
                }
            );
        }
        catch (System.SystemException)
        {
        }
    }

    /// <summary>
    /// Converts the Unix epoch into the device's local time zone and then adds the seconds. For
    /// example, 90 gives the local epoch plus 1 min 30 s, and negative values land before the
    /// epoch.
    /// </summary>
    public static System.DateTime ConvertDateTime(int time)
    {

        System.DateTime startTime = System.TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
        startTime = startTime.AddSeconds(time);
        return startTime;
    }

    /// <summary>
    /// Passes the value returned by GameUtil.GetTimeStamp through the seconds-based overload above.
    /// </summary>
    public static System.DateTime ConvertDateTime(System.DateTime dtime)
    {
        return ConvertDateTime(GameUtil.GetTimeStamp(dtime));
    }


    // 设置常量
    public void SetCommonProperties()
    {
        // Server and channel become super properties that are attached to every later tracked
        // event. If TGChannel has not been parsed yet, 0 is sent.
        Dictionary<string, object> PropertiesDic = new Dictionary<string, object>
        {
           { TGPropertiesDefine.server, GlobalStaticData.ServerName},
           { TGPropertiesDefine.channel, TGChannel},
        };

        // role_id is read from the user presenter's model and added to the same dictionary before
        // it is sent.
        UserModel userdata = PresenterMgr.Instance.GetPresenter<UserPresent>("user").GetModel();

        PropertiesDic[TGPropertiesDefine.role_id] = userdata.GetUserId();
        TGWrapper.SetEventSuperProperties(PropertiesDic);
        // role_id and channel are also written as user properties, overwriting any earlier values
        // on the user profile.
        SetUserProperties(TGPropertiesDefine.role_id, userdata.GetUserId());
        SetUserProperties(TGPropertiesDefine.channel, TGChannel);
    }

    // user广播
    public void SetUserProperties(string key, System.Object value)
    {
        // Wraps one key and value in a dictionary and overwrites that user property.
        TGWrapper.SetUserProperties(new Dictionary<string, object> { { key, value } });
    }

    public void SetUserOneProperties(string key, System.Object value)
    {
        TGWrapper.SetUserProperties(new Dictionary<string, object> { { key, value } });
    }

    // 账户登录
    public void Login(int uid, int level)
    {
        // The account login comes first so that the login event and all later events are recorded
        // under uid.
        TGWrapper.SetAccountLogin(uid.ToString());
        TGWrapper.TrackEvent(TGEventDefine.login, null);
        try
        {
            // latest_login_time is overwritten on every login with the current time, passed
            // through the DateTime overload. Any SystemException is swallowed, and the login event
            // has already been sent by then.
            TGWrapper.SetUserProperties(
                new Dictionary<string, object> { 
                   { TGPropertiesDefine.latest_login_time, ConvertDateTime(DateTime.Now)} ,
                }
            );
        }
        catch (System.SystemException)
        {
        }
    }

    //新手引导
    public void GuideStep(int step)
    {
        Dictionary<string, object> body = new Dictionary<string, object>();
        body[TGPropertiesDefine.guide_step] = step;
        TGWrapper.TrackEvent(TGEventDefine.guidestep, body);
    }

    public void GetCoin(int deltacount , int remain)
    {
        PresenterMgr.Instance.GetPresenter<UserPresent>("user").GetModel();
        Dictionary<string, object> body = new Dictionary<string, object>();
        body[TGPropertiesDefine.get_coin_count] = deltacount;
        // The reason comes from the static CoinChannel, not from an argument.
        body[TGPropertiesDefine.get_channel] = CoinChannel;
        body[TGPropertiesDefine.remain_count] = remain;
        TGWrapper.TrackEvent(TGEventDefine.get_coin, body);
        // Reset so that a reason set for one change is not reported for the next. A caller that
        // forgets to set it reports 0.
        CoinChannel = 0;
    }

    public void UseCoin(int deltacount , int remain)
    {
        PresenterMgr.Instance.GetPresenter<UserPresent>("user").GetModel();
        Dictionary<string, object> body = new Dictionary<string, object>();
        body[TGPropertiesDefine.use_coin_count] = deltacount;
        // Same flow as GetCoin but under the use_* keys. The shared remain_count key holds the
        // balance after the change.
        body[TGPropertiesDefine.use_channel] = CoinChannel;
        body[TGPropertiesDefine.remain_count] = remain;
        TGWrapper.TrackEvent(TGEventDefine.use_coin, body);
        CoinChannel = 0;
    }

    public void FightEnter(int fighttype,int  level)
    {
        Dictionary<string, object> body = new Dictionary<string, object>();
        // fight_type and level_id are sent as strings (for example, level 12 becomes "12"), while
        // duration, moves, stars and upgrade counts stay ints.
        body[TGPropertiesDefine.fight_type] = fighttype.ToString();
        body[TGPropertiesDefine.level_id] = level.ToString();
        TGWrapper.TrackEvent(TGEventDefine.fight_enter, body);
    }

    public void FightEnd(int fighttype, int level,int seconds,int rank , List<string> cardlist , int moves , int stars , int upgrade  = 0)
    {
        Dictionary<string, object> body = new Dictionary<string, object>();
        body[TGPropertiesDefine.fight_type] = fighttype.ToString();
        body[TGPropertiesDefine.level_id] = level.ToString();
        body[TGPropertiesDefine.fight_duration] = seconds;
        body[TGPropertiesDefine.fight_rank] = rank.ToString();
        // The list object itself goes into the body and is sent under "use_card_list_new".
        body[TGPropertiesDefine.use_card_list] = cardlist;
        body[TGPropertiesDefine.use_moves] = moves;
        body[TGPropertiesDefine.clearance_stars] = stars;
        // upgrade is 0 when the caller omits it.
        body[TGPropertiesDefine.upgrade_times] = upgrade;
        TGWrapper.TrackEvent(TGEventDefine.fight_result, body);
    }

    public void DrawCard(List<int> cardlist)
    {
        Dictionary<string, object> body = new Dictionary<string, object>();
        // Drawn card ids are sent as an int list under "get_card_list_new".
        body[TGPropertiesDefine.get_card_list] = cardlist;
        TGWrapper.TrackEvent(TGEventDefine.draw_card, body);
    }

    public void UpgradeCard(int cardid , int last , int level)
    {
        Dictionary<string, object> body = new Dictionary<string, object>();
        // Here card_id is an int, whereas the in-fight card events send it as a string.
        body[TGPropertiesDefine.card_id] = cardid;
        body[TGPropertiesDefine.card_last_level] = last;
        body[TGPropertiesDefine.card_level] = level;
        TGWrapper.TrackEvent(TGEventDefine.upgrade_card, body);
    }

    public void HangReward(int seconds, int reward)
    {
        Dictionary<string, object> body = new Dictionary<string, object>();
        body[TGPropertiesDefine.hangup_time] = seconds;
        body[TGPropertiesDefine.reward_coin_count] = reward;
        TGWrapper.TrackEvent(TGEventDefine.hangup_reward, body);
    }

    public void FlagReward(int stars, int chapter)
    {
        Dictionary<string, object> body = new Dictionary<string, object>();
        body[TGPropertiesDefine.award_stars] = stars;
        body[TGPropertiesDefine.chapter_id] = chapter;
        TGWrapper.TrackEvent(TGEventDefine.flag_award, body);
    }

    public void ClickButton(int bid)
    {
        Dictionary<string, object> body = new Dictionary<string, object>();
        body[TGPropertiesDefine.button_id] = bid;
        TGWrapper.TrackEvent(TGEventDefine.click_button, body);
    }

    public void OpenView(string view)
    {
        Dictionary<string, object> body = new Dictionary<string, object>();
        body[TGPropertiesDefine.view_name] = view;
        TGWrapper.TrackEvent(TGEventDefine.open_view, body);
    }

    /// <summary>
    /// Shared shape of the in-fight events: fight_type and level_id as strings, remaining cost and
    /// event time as ints. UseCard, FightUpgradeCard and FightLoseCard add card_id as a string,
    /// while FightPause and FightLoseFlag leave it out.
    /// </summary>
    public void UseCard(int ftype, int levelid , int cost, int time , int cardid )
    {
        Dictionary<string, object> body = new Dictionary<string, object>();
        body[TGPropertiesDefine.fight_type] = ftype.ToString();
        body[TGPropertiesDefine.level_id] = levelid.ToString();
        body[TGPropertiesDefine.remain_cost] = cost;
        body[TGPropertiesDefine.fight_event_time] = time;
        body[TGPropertiesDefine.card_id] = cardid.ToString();
        TGWrapper.TrackEvent(TGEventDefine.fight_use_card, body);
    }

    public void FightUpgradeCard(int ftype, int levelid, int cost, int time, int cardid)
    {
        Dictionary<string, object> body = new Dictionary<string, object>();
        body[TGPropertiesDefine.fight_type] = ftype.ToString();
        body[TGPropertiesDefine.level_id] = levelid.ToString();
        body[TGPropertiesDefine.remain_cost] = cost;
        body[TGPropertiesDefine.fight_event_time] = time;
        body[TGPropertiesDefine.card_id] = cardid.ToString();
        TGWrapper.TrackEvent(TGEventDefine.fight_upgrade_card, body);
    }

    public void FightPause(int ftype, int levelid,int cost, int time)
    {
        Dictionary<string, object> body = new Dictionary<string, object>();
        body[TGPropertiesDefine.fight_type] = ftype.ToString();
        body[TGPropertiesDefine.level_id] = levelid.ToString();
        body[TGPropertiesDefine.remain_cost] =  cost;
        body[TGPropertiesDefine.fight_event_time] = time;
        TGWrapper.TrackEvent(TGEventDefine.fight_pause, body);
    }

    public void FightLoseCard(int ftype, int levelid, int cost, int time , int cardid)
    {
        Dictionary<string, object> body = new Dictionary<string, object>();
        body[TGPropertiesDefine.fight_type] = ftype.ToString();
        body[TGPropertiesDefine.level_id] = levelid.ToString();
        body[TGPropertiesDefine.remain_cost] = cost;
        body[TGPropertiesDefine.fight_event_time] = time;
        body[TGPropertiesDefine.card_id] = cardid.ToString();
        TGWrapper.TrackEvent(TGEventDefine.fight_lose_card, body);
    }

    public void FightLoseFlag(int ftype, int levelid, int cost, int time)
    {
        Dictionary<string, object> body = new Dictionary<string, object>();
        body[TGPropertiesDefine.fight_type] = ftype.ToString();
        body[TGPropertiesDefine.level_id] = levelid.ToString();
        body[TGPropertiesDefine.remain_cost] = cost;
        body[TGPropertiesDefine.fight_event_time] = time;
        TGWrapper.TrackEvent(TGEventDefine.fight_lose_flag, body);
    }
}

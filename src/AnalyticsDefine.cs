/// <summary>
/// Holds the event names and property keys that TGInterface passes to TGWrapper, plus integer codes
/// that can be sent as property values. TGEventDefine supplies the event name given to TrackEvent.
/// TGPropertiesDefine supplies the dictionary keys used in event bodies, super properties and user
/// properties. All fields are public static and not readonly, so any code can reassign them and
/// change what every later event sends. The string value of a field is what actually goes over the
/// wire, and it does not always match the field name.
/// </summary>
public class TGEventDefine
{
    // 注册
    public static string register = "register";
    // 登录
    public static string login = "login";
    // 新手指引
    public static string guidestep = "guidestep";
    // 进入战斗
    public static string fight_enter = "fight_enter";
    // 战斗结束
    public static string fight_result = "fight_result";
    // 消耗货币
    public static string use_coin = "use_coin";
    // 获得货币
    public static string get_coin = "get_coin";
    // 抽卡
    public static string draw_card = "draw_card";
    // 卡牌升级
    public static string upgrade_card = "upgrade_card";
    // 离线挂机收益
    public static string hangup_reward = "hangup_reward";
    // 过关奖励
    public static string flag_award = "flag_award";
    // 按键记录
    public static string click_button = "click_button";
    // 界面访问量
    public static string open_view = "open_view";
    // 战斗中使用卡牌
    public static string fight_use_card = "fight_use_card";
    // 战斗中升级卡牌
    public static string fight_upgrade_card = "fight_upgrade_card";
    // 暂停
    public static string fight_pause = "fight_pause";
    // 战斗中失败（任务失败）
    public static string fight_lose_flag = "fight_lose_flag";
    // 战斗中失败（换不了卡）
    public static string fight_lose_card = "fight_lose_card";
}

/// <summary>
/// Two values differ from their field names: use_card_list sends "use_card_list_new" and
/// get_card_list sends "get_card_list_new". Renaming a field therefore leaves the reported key
/// unchanged, while editing a value changes the key the analytics backend receives.
/// </summary>
public class TGPropertiesDefine
{
    // 渠道ID
    public static string channel = "channel";
    // 服务器
    public static string server = "server";
    // 玩家id
    public static string role_id = "role_id";
    // 创建账户时间
    public static string register_time = "register_time";
    // 上次登录时间
    public static string latest_login_time = "latest_login_time";

    // 已完成关卡数
    public static string finished_level_num = "finished_level_num";
    // 货币数量
    public static string coin_num = "coin_num";
    // 最高关卡数
    public static string highest_layer_number = "highest_layer_number";
    // 最高同屏单位数1
    public static string highest_layer_1 = "highest_layer_1";
    // 最高同屏单位数2
    public static string highest_layer_2 = "highest_layer_2";
    // 最高同屏单位数3
    public static string highest_layer_3 = "highest_layer_3";

    // 消耗数量
    public static string use_coin_count = "use_coin_count";
    // 余额
    public static string remain_count = "remain_count";
    // 资源消耗类型：1游戏内货币，2充值货币,3未设置
    public static string use_channel = "use_channel";

    // 获得数量
    public static string get_coin_count = "get_coin_count";
    // 获取渠道
    public static string get_channel = "get_channel";

    // 是战斗类型
    public static string fight_type = "fight_type";
    // 关卡id
    public static string level_id = "level_id";
    // 战斗中牌组
    public static string use_card_list = "use_card_list_new";
    // 战斗时长,单位为秒
    public static string fight_duration = "fight_duration";
    // 战斗评级
    public static string fight_rank = "fight_rank";
    // 使用步数
    public static string use_moves = "use_moves";
    // 闯关星数量
    public static string clearance_stars = "clearance_stars";
    // 战斗升级卡牌
    public static string upgrade_times = "upgrade_times";

    // 抽卡记录
    public static string get_card_list = "get_card_list_new";

    // 卡牌ID
    public static string card_id = "card_id";
    // 升级前卡牌等级
    public static string card_last_level = "card_last_level";
    // 升级后卡牌等级
    public static string card_level = "card_level";

    // 挂机时长
    public static string hangup_time = "hangup_time";
    // 挂机奖励货币
    public static string reward_coin_count = "reward_coin_count";

    // 过关奖励星星数
    public static string award_stars = "award_stars";
    // 过关奖励关卡chap
    public static string chapter_id = "chapter_id";

    // 引导步骤
    public static string guide_step = "guide_step";

    // 按钮id
    public static string button_id = "button_id";

    // 界面名称
    public static string view_name = "view_name";
    

    // 消耗后剩余消耗数
    public static string remain_cost = "remain_cost";
    // 战斗事件发生时间（m:s)格式
    public static string fight_event_time = "fight_event_time";
}

/// <summary>
/// FightEnter and FightEnd turn the fight type they receive into a string, so a value of 2 is
/// reported as "2".
/// </summary>
public class FightTypeDefine
{
    public static int Fight_Normal = 1;
    public static int Fight_Challenge = 2;
}

/// <summary>
/// Integer reason codes, grouped by tens. GetCoin and UseCoin report whatever int is held in
/// TGInterface.CoinChannel. 0, the value of GM here, is also what CoinChannel is reset to after
/// each report.
/// </summary>
public class EcoChannel
{
    public static int GM = 0;
    public static int NormalFight = 10;
    public static int Challenge = 11;

    public static int DrawCard = 20;

    public static int StarReward = 30;
    public static int TimeReward = 31;

    public static int CardLevelup = 40;
}

/// <summary>
/// Button codes grouped by tens. ClickButton sends the int it receives unchanged under button_id.
/// </summary>
public class UIButtonID
{
    public static int ChapterReward = 10;
    public static int HangupReward = 11;

    public static int TeamInfo = 20;
    public static int CardLevelUp = 21;

    public static int DrawCardInfo = 30;
    public static int DrawCard = 31;
    public static int DrawCardAgain = 32;

    public static int ChallengeInfo = 40;
}

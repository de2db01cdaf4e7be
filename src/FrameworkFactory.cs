/*
 * Builds the MVC triples for each screen. GetView, GetPresenter and GetModel each switch on a name
 * and construct a new instance, returning null for any name they do not list. GloblInit registers
 * every presenter with PresenterMgr, passing the presenter name, the list of view names it owns,
 * its model name and its default view. Loading and ChooseStage also pass a trailing false.
 * Presenters can own several views: the drawcard presenter owns three, the main presenter two and
 * the level presenter five.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using XLua;
using FairyGUI;


/// <summary>
/// Maps names to views, presenters and models.
/// </summary>
public class FrameworkFactory
{

    /// <summary>
    /// Names come in P, M and V groups that share one string, such as "manual" for the manual
    /// presenter, model and view. Each lookup method switches only over its own kind, so the shared
    /// string does not clash.
    /// </summary>
    public const string ManualP = "manual";

    public const string ManualM = "manual";

    public const string ManualV = "manual";

    public const string ChallengeP = "challenge";

    public const string ChallengeM = "challenge";

    public const string ChallengeV = "challenge";

    public const string CommonP = "common";

    public const string CommonM = "common";

    public const string CommonV = "common";

    public const string GuideP = "guide";

    public const string GuideM = "guide";

    public const string GuideV = "guide";

    public const string DrawCardP = "drawcard";

    public const string DrawCardM = "drawcard";

    public const string DrawCardV = "drawcard";

    /// <summary>
    /// These two have only a V name; in GloblInit they are extra views of the drawcard presenter.
    /// </summary>
    public const string DrawCardShowV = "drawcardshow";

    public const string DrawCardResultV = "drawcardresult";

    public const string NoticeP = "notice";

    public const string NoticeM = "notice";

    public const string NoticeV = "notice";

    public const string ResultP = "result";

    public const string ResultM = "result";

    public const string ResultV = "result";

    public const string CardInfoP = "cardinfo";

    public const string CardInfoM = "cardinfo";

    public const string CardInfoV = "cardinfo";

    public const string CardGroupP = "cardgroup";

    public const string CardGroupM = "cardgroup";

    public const string CardGroupV = "cardgroup";

    public const string MainP = "main";

    public const string MainM = "main";

    public const string MainV = "main";
    /// <summary>
    /// Setting has only a view name and is registered under the main presenter.
    /// </summary>
    public const string SettingV = "setting";

    public const string LevelP = "level";

    public const string LevelM = "level";

    public const string LevelV = "level";

    /// <summary>
    /// Chapter box, level info, level enemy and level offline are extra views of the level
    /// presenter.
    /// </summary>
    public const string ChapterBoxV = "chapterbox";
    public const string LevelInfoV = "levelinfo";

    public const string LevelEnemyV = "levelenemy";

    public const string LevelOffLineV = "leveloffline";
    public const string TeamP = "team";

    public const string TeamM = "team";

    public const string TeamV = "team";
    public const string FightP = "fight";

    public const string FightM = "fight";

    public const string FightV = "fight";

    /// <summary>
    /// Pop has only a view name.
    /// </summary>
    public const string PopV = "pop";

    /// <summary>
    /// Login, Loading and ChooseStage are capitalized. The switches compare strings exactly, so
    /// "login" would not match.
    /// </summary>
    public const string LoginP = "Login";

    public const string LoginV = "Login";

    public const string LoginM = "Login";

    public const string LoadingP = "Loading";

    public const string LoadingV = "Loading";

    public const string LoadingM = "Loading";

    public const string ChooseStageP = "ChooseStage";

    public const string ChooseStageV = "ChooseStage";

    public const string ChooseStageM = "ChooseStage";

    public const string UserP = "user";

    public const string UserM = "user";

    public const string UserV = "user";

    /// <summary>
    /// System has a presenter and model name but no view name.
    /// </summary>
    public const string SystemP = "system";

    public const string SystemM = "system";




    // 获取View 脚本
    public static BaseView GetView(string name)
    {
        BaseView view = null;

        switch (name)
        {
            case AllView.ManualV:
                view = new ManualView(name);
                break;
            case AllView.ChallengeV:
                view = new ChallengeView(name);
                break;
            case AllView.CommonV:
                view = new CommonView(name);
                break;
            case AllView.GuideV:
                view = new GuideView(name);
                break;
            case AllView.DrawCardV:
                view = new DrawCardView(name);
                break;
            case AllView.DrawCardShowV:
                view = new DrawCardShowView(name);
                break;
            case AllView.DrawCardResultV:
                view = new DrawCardResultView(name);
                break;
            case AllView.NoticeV:
                view = new NoticeView(name);
                break;
            case AllView.CardInfoV:
                view = new CardInfoView(name);
                break;
            case AllView.ResultV:
                view = new ResultView(name);
                break;
            case AllView.CardGroupV:
                view = new CardGroupView(name);
                break;
            case AllView.MainV:
                view = new MainView(name);
                break;
            case AllView.SettingV:
                view = new SettingView(name);
                break;
            case AllView.LevelV:
                view = new LevelView(name);
                break;
            case AllView.ChapterBoxV:
                view = new ChapterBoxView(name);
                break;
            case AllView.LevelInfoV:
                view = new LevelInfoView(name);
                break;
            case AllView.LevelEnemyV:
                view = new LevelEnemyView(name);
                break;
            case AllView.LevelOffLineV:
                view = new LevelOffLineView(name);
                break;
            case AllView.TeamV:
                view = new TeamView(name);
                break;
            case AllView.FightV:
                view = new FightView(name);
                break;
            // Pop is built here, but GloblInit does not register it under any presenter.
            case AllView.PopV:
                view = new PopView(name);
                break;
            case AllView.LoginV:
                view = new LoginView(name);
                break;
            case AllView.LoadingV:
                view = new LoadingView(name);
                break;
            case AllView.ChooseStageV:
                view = new ChooseStageView(name);
                break;
            case AllView.UserV:
                view = new UserView(name);
                break;
            // Unknown names, including an empty string, return null, and callers must handle that.
            default:
                view = null;
                break;
        }
        return view;
    }

    // 获取
    public static Presenter GetPresenter(string name)
    {
        Presenter pre = null;
        switch (name)
        {
            case AllView.ManualP:
                pre = new ManualPresent();
                break;
            case AllView.ChallengeP:
                pre = new ChallengePresent();
                break;
            case AllView.CommonP:
                pre = new CommonPresent();
                break;
            case AllView.GuideP:
                pre = new GuidePresent();
                break;
            case AllView.DrawCardP:
                pre = new DrawCardPresent();
                break;
            case AllView.NoticeP:
                pre = new NoticePresent();
                break;
            case AllView.ResultP:
                pre = new ResultPresent();
                break;
            case AllView.CardInfoP:
                pre = new CardInfoPresent();
                break;
            case AllView.CardGroupP:
                pre = new CardGroupPresent();
                break;
            case AllView.MainP:
                pre = new MainPresent();
                break;
            case AllView.LevelP:
                pre = new LevelPresent();
                break;
            case AllView.TeamP:
                pre = new TeamPresent();
                break;
            case AllView.FightP:
                pre = new FightPresent();
                break;
            case AllView.LoginP:
                pre = new LoginPresent();
                break;
            case AllView.LoadingP:
                pre = new LoadingPresent();
                break;
            case AllView.ChooseStageP:
                pre = new ChooseStagePresent();
                break;
            case AllView.UserP:
                pre = new UserPresent();
                break;
            // System has a presenter and a model here but no case in GetView; GloblInit registers
            // it with an empty view list.
            case AllView.SystemP:
                pre = new SystemPresent();
                break;
            default:
                pre = null;
                break;
        }
        return pre;
    }

    // 获取Modle数据层
    public static IModel GetModel(string name)
    {
        IModel model = null;
        switch (name)
        {
            case AllView.ManualM:
                model = new ManualModel();
                break;
            case AllView.ChallengeM:
                model = new ChallengeModel();
                break;
            case AllView.CommonM:
                model = new CommonModel();
                break;
            case AllView.GuideM:
                model = new GuideModel();
                break;
            case AllView.DrawCardM:
                model = new DrawCardModel();
                break;
            case AllView.NoticeM:
                model = new NoticeModel();
                break;
            case AllView.ResultM:
                model = new ResultModel();
                break;
            case AllView.CardInfoM:
                model = new CardInfoModel();
                break;
            case AllView.CardGroupM:
                model = new CardGroupModel();
                break;
            case AllView.MainM:
                model = new MainModel();
                break;
            case AllView.LevelM:
                model = new LevelModel();
                break;
            case AllView.TeamM:
                model = new TeamModel();
                break;
            case AllView.FightM:
                model = new FightModel();
                break;
            case AllView.LoginM:
                model = new LoginModel();
                break;
            case AllView.LoadingM:
                model = new LoadingModel();
                break;
            case AllView.ChooseStageM:
                model = new ChooseStageModel();
                break;
            case AllView.UserM:
                model = new UserModel();
                break;
            case AllView.SystemM:
                model = new SystemModel();
                break;
            default:
                model = null;
                break;
        }

        return model;
    }

    //注册相关的MVCC模式
    public static void GloblInit()
    {
        //手册
        PresenterMgr.Instance.RegistPresenter(AllView.ManualP, new List<string>() { AllView.ManualV }, AllView.ManualM, AllView.ManualV);

        //改版界面
        PresenterMgr.Instance.RegistPresenter(AllView.ChallengeP, new List<string>() { AllView.ChallengeV }, AllView.ChallengeM, AllView.ChallengeV);
        //通用界面
        PresenterMgr.Instance.RegistPresenter(AllView.CommonP, new List<string>() { AllView.CommonV }, AllView.CommonM, AllView.CommonV);

        //新手指引界面
        PresenterMgr.Instance.RegistPresenter(AllView.GuideP, new List<string>() { AllView.GuideV }, AllView.GuideM, AllView.GuideV);

        //抽卡界面
        PresenterMgr.Instance.RegistPresenter(AllView.DrawCardP, new List<string>() { AllView.DrawCardV, AllView.DrawCardShowV, AllView.DrawCardResultV }, AllView.DrawCardM, AllView.DrawCardV);

        //公告界面
        PresenterMgr.Instance.RegistPresenter(AllView.NoticeP, new List<string>() { AllView.NoticeV }, AllView.NoticeM, AllView.NoticeV);

        //结算界面
        PresenterMgr.Instance.RegistPresenter(AllView.ResultP, new List<string>() { AllView.ResultV }, AllView.ResultM, AllView.ResultV);

        //龙珠详细信息界面
        PresenterMgr.Instance.RegistPresenter(AllView.CardInfoP, new List<string>() { AllView.CardInfoV }, AllView.CardInfoM, AllView.CardInfoV);

        //队伍详情界面
        PresenterMgr.Instance.RegistPresenter(AllView.CardGroupP, new List<string>() { AllView.CardGroupV }, AllView.CardGroupM, AllView.CardGroupV);

        // 主界面
        PresenterMgr.Instance.RegistPresenter(AllView.MainP, new List<string>() { AllView.MainV, AllView.SettingV }, AllView.MainM, AllView.MainV);

        // 关卡界面
        PresenterMgr.Instance.RegistPresenter(AllView.LevelP, new List<string>() { AllView.LevelV, AllView.ChapterBoxV, AllView.LevelInfoV, AllView.LevelEnemyV, AllView.LevelOffLineV }, AllView.LevelM, AllView.LevelV);

        // 队伍界面
        PresenterMgr.Instance.RegistPresenter(AllView.TeamP, new List<string>() { AllView.TeamV }, AllView.TeamM, AllView.TeamV);
        // 系统界面
        PresenterMgr.Instance.RegistPresenter(AllView.SystemP, new List<string>() { }, AllView.SystemP, "");

        //战斗
        PresenterMgr.Instance.RegistPresenter(AllView.FightP, new List<string>() { AllView.FightV }, AllView.FightM, AllView.FightV);

        // 登录界面
        PresenterMgr.Instance.RegistPresenter(AllView.LoginP, new List<string>() { AllView.LoginV }, AllView.LoginM, AllView.LoginV);

        // Loading界面
        PresenterMgr.Instance.RegistPresenter(AllView.LoadingP, new List<string>() { AllView.LoadingV }, AllView.LoadingM, AllView.LoadingV, false);

        // ChooseStage界面
        PresenterMgr.Instance.RegistPresenter(AllView.ChooseStageP, new List<string>() { AllView.ChooseStageV }, AllView.ChooseStageM, AllView.ChooseStageV, false);

        //个人详细信息界面
        PresenterMgr.Instance.RegistPresenter(AllView.UserP, new List<string>() { AllView.UserV }, AllView.UserM, AllView.UserV);
    }


}

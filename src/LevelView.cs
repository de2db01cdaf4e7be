using System.Collections.Generic;
using FairyGUI;

/// <summary>
/// Level tab: one chapter at a time. Children: "chaptername" (text), "btn_left"/"btn_right" (other
/// chapters), "levellist" (one item per level of the chapter: "title" the level name, "star" the
/// stars got, controller "lock" 1 for a locked level), "btn_box" (the chapter's star boxes,
/// controller "status" 1 when one can be claimed) and "btn_offline" (idle reward).
/// </summary>
public class LevelView : BaseView
{
    private LevelPresent _present;
    private List<int> _chapters = new List<int>();
    private List<int> _levels = new List<int>();
    private int _chapter;
    private bool _idleShown;

    public LevelView(string name) : base(name)
    {
    }

    public override bool Init(string name, Presenter pre)
    {
        _present = pre as LevelPresent;
        InitOnce();
        return base.Init(name, pre);
    }

    private void InitOnce()
    {
        ViewOpenEvent += OnViewOpen;
        ViewCloseEvent += OnViewClose;
    }

    private void OnViewOpen(BaseView v)
    {
        MessageCenter.AddMsgListener("DungeonDataChange", OnDataChange);
        MessageCenter.AddMsgListener("GetChapterBoxReward", OnDataChange);
        FGUIComp.GetChild("btn_left").onClick.Add(OnClickLeft);
        FGUIComp.GetChild("btn_right").onClick.Add(OnClickRight);
        FGUIComp.GetChild("btn_box").onClick.Add(OnClickBox);
        FGUIComp.GetChild("btn_offline").onClick.Add(OnClickOffline);
        GList list = FGUIComp.GetChild("levellist").asList;
        list.itemRenderer = RenderLevel;

        _chapters = _present.GetAllChapters();
        int openLevel = _present._openLevel;
        _present._openLevel = 0;
        _chapter = openLevel > 0 && Data.Levels.ContainsKey(openLevel) ? LevelPresent.GetChapterId(openLevel) : _present.GetCurrentChapter();
        Refresh();

        if (openLevel > 0)
        {
            ClickLvBtn(openLevel.ToString());
        }
        else
        {
            CheckAutoOpenIdle();
        }
    }

    private void OnViewClose(BaseView v)
    {
        MessageCenter.RemoveMsgListener("DungeonDataChange", OnDataChange);
        MessageCenter.RemoveMsgListener("GetChapterBoxReward", OnDataChange);
    }

    private void OnDataChange(KeyValuesUpdate kvu)
    {
        Refresh();
    }

    private void Refresh()
    {
        int ind = _chapters.IndexOf(_chapter);
        FGUIComp.GetChild("chaptername").text = (ind + 1).ToString();
        FGUIComp.GetChild("btn_left").visible = ind > 0;
        FGUIComp.GetChild("btn_right").visible = ind >= 0 && ind < _chapters.Count - 1 && _present.CheckLevelUnlock(FirstLevel(_chapters[ind + 1]));
        FGUIComp.GetChild("btn_box").asButton.GetController("status").selectedIndex = _present.CheckChapterHasBoxToGet(_chapter) ? 1 : 0;

        _levels = _present.GetChapterLevels(_chapter);
        GList list = FGUIComp.GetChild("levellist").asList;
        list.numItems = _levels.Count;
    }

    private int FirstLevel(int chapter)
    {
        List<int> levels = _present.GetChapterLevels(chapter);
        return levels.Count > 0 ? levels[0] : 0;
    }

    private void RenderLevel(int index, GObject obj)
    {
        int id = _levels[index];
        GComponent item = obj.asCom;
        item.data = id;
        item.GetChild("title").text = Data.Levels[id].name;
        item.GetChild("star").text = _present.GetLevelStar(id).ToString();
        item.GetController("lock").selectedIndex = _present.CheckLevelUnlock(id) ? 0 : 1;
        item.onClick.Add(OnClickLevel);
    }

    private void OnClickLevel(EventContext context)
    {
        GObject item = context.sender as GObject;
        ClickLvBtn(item.data.ToString());
    }

    /// <summary>
    /// Opens the info of level id (the level id as text, as guide steps pass it) when the level is
    /// open; a locked level shows a tip.
    /// </summary>
    public void ClickLvBtn(string id)
    {
        int levelId;
        if (!int.TryParse(id, out levelId) || !Data.Levels.ContainsKey(levelId))
        {
            return;
        }
        if (!_present.CheckLevelUnlock(levelId))
        {
            TipsManager.inst.ShowTipsByCode("level_lock");
            return;
        }
        _present.OpenView(AllView.LevelInfoV).SetParam(new object[] { 0, levelId });
    }

    private void OnClickLeft()
    {
        int ind = _chapters.IndexOf(_chapter);
        if (ind > 0)
        {
            _chapter = _chapters[ind - 1];
            Refresh();
        }
    }

    private void OnClickRight()
    {
        int ind = _chapters.IndexOf(_chapter);
        if (ind >= 0 && ind < _chapters.Count - 1)
        {
            _chapter = _chapters[ind + 1];
            Refresh();
        }
    }

    private void OnClickBox()
    {
        _present.OpenView(AllView.ChapterBoxV).SetParam(_chapter);
    }

    private void OnClickOffline()
    {
        _present.OpenView(AllView.LevelOffLineV);
    }

    /// <summary>
    /// Once per run, the idle reward pops up by itself when it has been collecting for at least
    /// idle_auto_open_time seconds (0 turns this off).
    /// </summary>
    private void CheckAutoOpenIdle()
    {
        LevelModel model = _present.GetModel<LevelModel>();
        if (_idleShown || Data.Constant.idle_auto_open_time <= 0 || model.allDungeonData == null)
        {
            return;
        }
        int elapsed = TimeManager.Instance.ServerTimeStamp - model.allDungeonData.idle_rewards_take_ts.GetValueOrDefault();
        if (elapsed >= Data.Constant.idle_auto_open_time)
        {
            _idleShown = true;
            OnClickOffline();
        }
    }
}

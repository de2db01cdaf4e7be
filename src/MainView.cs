/*
 * Drives the main screen: the currency groups at the top, the bottom navigation bar of five tabs,
 * the settings button and a vigor recovery countdown. Each open adds listeners, reads the tab
 * buttons and menu groups, applies the display mode from the "main" view config through OnChange,
 * restores the last selected tab by firing its click, starts the vigor timer and refreshes lock
 * states; closing removes the listener and the timer. OnChange caches the user presenter and model
 * that Timer reads, so it must run before the first Timer call. Each tab handler checks the tab's
 * unlock condition, then opens its own view and closes the other four.
 */
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;
using DG.Tweening;
using protobuf;
using System;

public class MainView : BaseView
{
    MainPresent _present;
    /// <summary>
    /// Display mode array: element 0 is a DisplayMode value and the remaining elements are currency
    /// ids to show. It is null until Init reads it, and OnChange does nothing while it is null.
    /// </summary>
    int[] _mode;
    Controller _controller;
    GTextField _vTime;
    /// <summary>
    /// Navigation buttons in list order. The index matches _present.TabSelect: 0 cards, 1 summon, 2
    /// level, 3 challenge, 4 manual.
    /// </summary>
    GButton[] _tabs = new GButton[5];
    GObject _settingBt;
    /// <summary>
    /// Currency groups inside the "top" group, keyed by group name. A group is shown only when a
    /// currency id in _mode, written as a string, equals its key.
    /// </summary>
    Dictionary<string, GGroup> _menus = new Dictionary<string, GGroup>();
    public MainView(string name):base(name)
    { 
    }

    /// <summary>
    /// Keeps the presenter as MainPresent before base initialisation, and subscribes the open and
    /// close handlers once for the view's lifetime.
    /// </summary>
    public override bool Init(string name, Presenter pre)
    {        
        _present = pre as MainPresent;
        InitOnce();
        return base.Init(name, pre);
    }


    void InitOnce()
    {
        ViewOpenEvent += OnViewOpen;
        ViewCloseEvent += OnViewClose;
    }

    void OnViewOpen(BaseView v)
    {
        Init();
        _present.OpenAnnouncement();
    }

    /// <summary>
    /// Removes the user-info listener and the vigor timer that Init adds on every open.
    /// </summary>
    void OnViewClose(BaseView v)
    {
        MessageCenter.RemoveMsgListener("UserInfoChange", OnChange);
        TimeManager.Instance.RemoveTimer("vigor_timer");
    }

    void Init()
    {
        SoundMgr.Instance.PlayBgMusic(180001);

        MessageCenter.AddMsgListener("UserInfoChange", OnChange);
        FGUIComp.GetChild("btn_set").onClick.Add(ClickSetBtn);

        _controller = FGUIComp.GetController("vigor_status");
        _vTime = FGUIComp.GetChild("time").asTextField;

        // Buttons are fetched by position, so the child order of "navigationbar" must match the
        // handlers wired below and the TabSelect values they set.
        GList tabList = FGUIComp.GetChild("navigationbar").asList;

        GButton bt = tabList.GetChildAt(0).asButton;
        _tabs[0] = bt;
        bt.onClick.Add(OnTabClickCards);
        bt = tabList.GetChildAt(1).asButton;
        _tabs[1] = bt;

        bt.onClick.Add(OnTabClickSummon);
        bt = tabList.GetChildAt(2).asButton;
        _tabs[2] = bt;

        bt.onClick.Add(OnTabClickLevel);
        bt = tabList.GetChildAt(3).asButton;
        _tabs[3] = bt;

        bt.onClick.Add(OnTabClickChallenge);

        bt = tabList.GetChildAt(4).asButton;
        _tabs[4] = bt;
        bt.onClick.Add(ComingSoonBt);

        _mode = Data.Views["main"].menu;
        // Only groups "4" and "2" of the "top" group are managed; a currency id in _mode with any
        // other value has no group to show it.
        GGroup bottom = FGUIComp.GetChild("top").asGroup;
        GGroup group = FGUIComp.GetChildInGroup(bottom, "4").asGroup;
        _menus["4"] = group;        
        group = FGUIComp.GetChildInGroup(bottom, "2").asGroup;
        _menus["2"] = group;

        _settingBt = FGUIComp.GetChild("btn_set");

        // Applies the display mode before the timer exists; this call also caches _up and _um for
        // Timer.
        OnChange(null);

        // Sound is disabled around FireClick so that restoring the saved tab runs its click
        // handler, which opens that tab's view, without a click sound.
        GRoot.inst.DisableSound();
        
        _tabs[_present.TabSelect].FireClick(true, true);

        GRoot.inst.EnableSound();

        // The timer is removed before it is fetched, so a reopen starts from one fresh
        // registration of Timer rather than adding another callback.
        TimeManager.Instance.RemoveTimer("vigor_timer");
        TimeManager.Instance.GetTimer("vigor_timer").RegistCallBack(1, 0, Timer, null, true);

        InitUnlockStatus();
    }

    /// <summary>
    /// Sets each navigation button's "status" controller from its unlock condition without changing
    /// the selected tab. It does nothing unless the view state is Open.
    /// </summary>
    public void InitUnlockStatus()
    {
        if(State != ViewState.Open)
        {
            return;
        }
        GList tabList = FGUIComp.GetChild("navigationbar").asList;
        for (int i = 0; i < tabList.numItems; i++)
        {
            GButton bt = tabList.GetChildAt(i).asButton;
            CheckAndSetUnlockState(bt, false);
        }
    }

    /// <summary>
    /// Unlock conditions keyed by button gameObjectName, as '|'-separated fields: a condition type
    /// (only "0", a finished level, is handled), a level id, and a language key for the locked-tip
    /// text. Buttons with no entry are always unlocked.
    /// </summary>
    Dictionary<string, string> _unlockCond = new Dictionary<string, string>()
    {
        {"btn_call", "0|16010004|common_unlock" },
        {"btn_cardgroup", "0|16010004|common_unlock" },
        {"btn_challenge", "0|16010005|common_unlock" },
    };

    /// <summary>
    /// Returns the condition string for the button, or an empty string when its name has no entry.
    /// </summary>
    string GetUnlockData(GButton bt)
    {
        string name = bt.gameObjectName;
        string date = "";
        if(_unlockCond.TryGetValue(name, out date))
        {
            return date;
        }
        return "";
    }

    /// <summary>
    /// Returns false when the condition's level is not finished, and sets the button's "status"
    /// controller to 1 when locked and 0 when unlocked. Another condition type, an unparsable level
    /// or no entry leaves the controller alone and counts as unlocked. With changeState true, a
    /// locked result selects the tab stored in TabSelect again, so selection goes back to it.
    /// </summary>
    bool CheckAndSetUnlockState(GButton bt, bool changeState = true)
    {
        bool isUnlock = true;
        string date = GetUnlockData(bt);
        string name = bt.gameObjectName;
        if(!string.IsNullOrEmpty(date))
        {
            Controller cc = bt.GetController("status");
            string[] arr = date.Split('|');
            if(arr.Length == 0)
            {
                return false;
            }
            if(arr[0] == "0")
            {
                int level = 0;
                if(int.TryParse(arr[1], out level))
                {
                    if(PresenterMgr.Instance.GetPresenter<LevelPresent>("level").CheckLevelHasFinish(level))
                    {
                        cc.selectedIndex = 0;
                    }
                    else
                    {
                        cc.selectedIndex = 1;
                        isUnlock = false;
                    }
                }
            }
        }
        if (!isUnlock && changeState)
        {
            _tabs[_present.TabSelect].selected = true;
        }
        return isUnlock;
    }

    /// <summary>
    /// Turns a condition string into the name of the level it requires, read from Data.Levels.
    /// Every other case yields an empty string.
    /// </summary>
    string GetUnlockDesc(string str)
    {
        if(string.IsNullOrEmpty(str))
        {
            return "";
        }
        string[] arr = str.Split('|');
        if(arr.Length == 0)
        {
            return "";
        }
        if(arr[0] == "0")
        {
            int level = 0;
            if(int.TryParse(arr[1], out level))
            {
                config_level cfg_l = null;
                if(Data.Levels.TryGetValue(level, out cfg_l))
                {
                    return cfg_l.name;
                }
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// Runs on each vigor timer tick and at the end of OnChange. The countdown is shown only when
    /// the mode is All or Top, a vigor id is listed in _mode, and vigor is below vigor_init.
    /// Remaining time is vigor_next_ts minus server time, clamped at zero, then split: 125 seconds
    /// gives min 2 and sec 5.
    /// </summary>
    void Timer(object o = null)
    {
        bool showTime = false;

        DisplayMode dm = (DisplayMode)_mode[0];
        if(dm == DisplayMode.All || dm == DisplayMode.Top)
        {
            for (int i = 1; i < _mode.Length; i++)
            {
                if (_mode[i] == (int)UnitPublicStructure.ePublicDataType.vigor)
                {
                    showTime = true;
                }
            }
        }
        // Vigor at or above vigor_init, or no listed vigor currency, selects controller state 1
        // and skips the countdown text.
        if ((int)_up.GetCurrencyValue((int)UnitPublicStructure.ePublicDataType.vigor) >= Data.Constant.vigor_init || !showTime)
        {
            _controller.selectedIndex = 1;
            return;
        }
        _controller.selectedIndex = 0;
        int nowTime = TimeManager.Instance.ServerTimeStamp;
        int seconds = _um.userInfo.vigor_next_ts.GetValueOrDefault(0) - nowTime;
        if (seconds <= 0)
            seconds = 0;
        int min = seconds / 60;
        int sec = seconds - (min * 60);
        // Fills the text template variables min, sec and rec; FlushVars then applies them
        // together.
        _vTime.SetVar("min", min.ToString())
            .SetVar("sec", sec.ToString())
            .SetVar("rec", Data.Constant.vigor_recover_num.ToString())
            .FlushVars();
    }


    /// <summary>
    /// Set by OnChange and read by Timer. Both stay null until the first OnChange with a non-null
    /// _mode.
    /// </summary>
    UserPresent _up;
    UserModel _um;

    /// <summary>
    /// Replaces the display mode and redraws the groups and countdown at once.
    /// </summary>
    public void UpdateDisplayMode(int[] mode)
    {
        _mode = mode;
        OnChange(null);
        Timer();
    }


    /// <summary>
    /// Redraws the top and bottom areas for the current mode; it is registered for "UserInfoChange"
    /// and also called directly with null. Every mode first hides all currency groups. All and Top
    /// then show the groups whose key matches a currency id in _mode and fill in its amount and
    /// item icon. Example: _mode {0, 2, 4} shows the bottom bar, settings and both groups; {1, 4}
    /// hides the bottom bar and shows only group "4"; {2} shows only the bottom bar.
    /// </summary>
    void OnChange(KeyValuesUpdate kvu)
    {
        if (_mode == null)
            return;
        //显示模式
        // 0 表示全部显示， - mode【1--n】 表示各个类型的货币编号， 不满足的时候，头部是toast ，底部隐藏
        //1 表示在顶部
        //2 表示在底部
        //3 表示全部隐藏 top bottom
        DisplayMode dm = (DisplayMode)_mode[0];
        _up = PresenterMgr.Instance.GetPresenter<UserPresent>("user");
        _um = _up.GetModel();
        GGroup bottom = FGUIComp.GetChild("bottom").asGroup;
        // Picks the countdown state from vigor_max. Timer, called at the end, replaces this choice
        // in every mode except HideAll.
        if ((int)_up.GetCurrencyValue((int)UnitPublicStructure.ePublicDataType.vigor) >= Data.Constant.vigor_max)
        {
            _controller.selectedIndex = 1;
        }
        else
        {
            _controller.selectedIndex = 0;
        }
        if(dm == DisplayMode.HideAll)
        {
            _settingBt.visible = false;
            bottom.visible = false;
            foreach (var item in _menus.Values)
            {
                item.visible = false;
            }
            // HideAll returns before Timer, leaving the controller as set above.
            return;
        }
        else if (dm == DisplayMode.All)
        {
            bottom.visible = true;
            _settingBt.visible = true;
            foreach (var item in _menus.Values)
            {
                item.visible = false;
            }
            // A currency id that matches no group key is not shown anywhere.
            foreach(var kv in _menus)
            {
                var i_count = _mode.Length;
                for (int i = 1;i< i_count; i++)
                {
                    if (kv.Key == _mode[i].ToString())
                    {
                        kv.Value.visible = true;
                        int type = _mode[i];
                        FGUIComp.GetChildInGroup(kv.Value, "num").text = _up.GetCurrencyValue(type) +"";
                        // Data.Items must contain every currency id that matches a group key, or
                        // this lookup throws.
                        FGUIComp.GetChildInGroup(kv.Value, "icon").asLoader.url = Data.Items[type].icon;
                    }
                }
            }
        }else if (dm == DisplayMode.Top)
        {
            bottom.visible = false;

            _settingBt.visible = true;
            foreach (var item in _menus.Values)
            {
                item.visible = false;
            }
            foreach (var kv in _menus)
            {
                var i_count = _mode.Length;
                for (int i = 1; i < i_count; i++)
                {
                    if (kv.Key == _mode[i].ToString())
                    {                        
                        kv.Value.visible = true;

                        int type = _mode[i];
                        FGUIComp.GetChildInGroup(kv.Value, "num").text = _up.GetCurrencyValue(type) + "";
                        FGUIComp.GetChildInGroup(kv.Value, "icon").asLoader.url = Data.Items[type].icon;
                    }
                }
            }
        }else if (dm == DisplayMode.Bottom)
        {
            foreach (var item in _menus.Values)
            {
                item.visible = false;
            }
            bottom.visible = true;

            _settingBt.visible = false;
        }
        Timer(null);
    }

    /// <summary>
    /// Cards tab (index 0). A locked tab shows a tip built from the language template named by the
    /// condition's third field, with the required level's name as {0}. If the card-group view is
    /// already open or opening, nothing happens. Otherwise TabSelect is stored, the icon effect
    /// plays, the card view opens and the other four close.
    /// </summary>
    void OnTabClickCards(EventContext context)
    {
        GButton bt = context.sender as GButton;
        if(!CheckAndSetUnlockState(bt))
        {
            string[] arr = GetUnlockData(bt).Split('|');
            TipsManager.inst.ShowTips(string.Format(Data.GetLanguage(arr[2]), GetUnlockDesc(GetUnlockData(bt))));
            return;
        }

        if (PresenterMgr.Instance.IsViewOpenOrOpening("cardgroup"))
        {
            return;
        }
        _present.TabSelect = 0;
        PlayBtEff(bt);
        PresenterMgr.Instance.OpenView("cardgroup");
        PresenterMgr.Instance.CloseView("level");
        PresenterMgr.Instance.CloseView("drawcard");
        PresenterMgr.Instance.CloseView("challenge");
        PresenterMgr.Instance.CloseView("manual");
    }
    /// <summary>
    /// Summon tab (index 1). It uses the same lock and already-open checks as the cards tab, then
    /// opens "drawcard" and closes the others.
    /// </summary>
    void OnTabClickSummon(EventContext context)
    {
        GButton bt = context.sender as GButton;
        if (!CheckAndSetUnlockState(bt))
        {
            string[] arr = GetUnlockData(bt).Split('|');
            TipsManager.inst.ShowTips(string.Format(Data.GetLanguage(arr[2]), GetUnlockDesc(GetUnlockData(bt))));
            return;
        }

        if (PresenterMgr.Instance.IsViewOpenOrOpening("drawcard"))
        {
            return;
        }

        //召唤
        _present.TabSelect = 1;
        PlayBtEff(bt);
        PresenterMgr.Instance.CloseView("cardgroup");
        PresenterMgr.Instance.CloseView("level");
        PresenterMgr.Instance.OpenView("drawcard");
        PresenterMgr.Instance.CloseView("challenge");
        PresenterMgr.Instance.CloseView("manual");
    }
    /// <summary>
    /// Level tab (index 2). The other views close at once. The Login view is destroyed, and a
    /// showing transition is ended and destroyed, only after the level view has finished opening.
    /// </summary>
    void OnTabClickLevel(EventContext context)
    {
        GButton bt = context.sender as GButton;
        if (!CheckAndSetUnlockState(bt))
        {
            string[] arr = GetUnlockData(bt).Split('|');
            TipsManager.inst.ShowTips(string.Format(Data.GetLanguage(arr[2]), GetUnlockDesc(GetUnlockData(bt))));
            return;
        }

        if (PresenterMgr.Instance.IsViewOpenOrOpening("level"))
        {
            return;
        }
        //关卡
        _present.TabSelect = 2;
        PlayBtEff(bt);

        PresenterMgr.Instance.OpenView("level").OnComplete =
            () => {
                PresenterMgr.Instance.DestroyView("Login");
                if (TransitionManager.inst.isShow)
                {
                    TransitionManager.inst.TransitionEnd(() =>
                    {
                        TransitionManager.inst.Destroy();
                    });
                }
            };
        PresenterMgr.Instance.CloseView("cardgroup");
        PresenterMgr.Instance.CloseView("drawcard");
        PresenterMgr.Instance.CloseView("challenge");
        PresenterMgr.Instance.CloseView("manual");
    }
    /// <summary>
    /// Challenge tab (index 3). Unlike the other tabs, it does not check whether its view is
    /// already open. It ends a showing transition before opening, and closes the other views only
    /// in the open-completion callback.
    /// </summary>
    void OnTabClickChallenge(EventContext context)
    {
        GButton bt = context.sender as GButton;
        if (!CheckAndSetUnlockState(bt))
        {
            string[] arr = GetUnlockData(bt).Split('|');
            TipsManager.inst.ShowTips(string.Format(Data.GetLanguage(arr[2]), GetUnlockDesc(GetUnlockData(bt))));
            return;
        }
        _present.TabSelect = 3;  
        PlayBtEff(bt);
        if (TransitionManager.inst.isShow)
        {
            TransitionManager.inst.TransitionEnd(() =>
            {
                TransitionManager.inst.Destroy();
            });
        }
        PresenterMgr.Instance.OpenView("challenge").OnComplete =
            () => {
                PresenterMgr.Instance.CloseView("cardgroup");
                PresenterMgr.Instance.CloseView("level");
                PresenterMgr.Instance.CloseView("drawcard");
                PresenterMgr.Instance.CloseView("manual");                
            };
    }


    /// <summary>
    /// Fifth tab (index 4), which opens "manual". The other views close once it has finished
    /// opening.
    /// </summary>
    void ComingSoonBt(EventContext context)
    {
        GButton bt = context.sender as GButton;
        if (!CheckAndSetUnlockState(bt))
        {
            string[] arr = GetUnlockData(bt).Split('|');
            TipsManager.inst.ShowTips(string.Format(Data.GetLanguage(arr[2]), GetUnlockDesc(GetUnlockData(bt))));
            return;
        }

        if (PresenterMgr.Instance.IsViewOpenOrOpening("manual"))
        {
            return;
        }

        _present.TabSelect = 4;
        PlayBtEff(bt);

        PresenterMgr.Instance.OpenView("manual").OnComplete =
            () =>
            {
                PresenterMgr.Instance.CloseView("cardgroup");
                PresenterMgr.Instance.CloseView("level");
                PresenterMgr.Instance.CloseView("drawcard");
                PresenterMgr.Instance.CloseView("challenge");
            };
    }

    /// <summary>
    /// Plays transition "t0" on the icon's "lighteffect" child when that child exists, otherwise on
    /// the icon component itself. A missing transition is skipped.
    /// </summary>
    void PlayBtEff(GButton bt)
    {
        var go = bt.GetChild("icon").asCom;
        var lightGo = go.GetChild("lighteffect");
        if (lightGo == null)
        {
            var tt = go.GetTransition("t0");
            tt?.Play();
            return;
        }
        var tt2 = lightGo.asCom.GetTransition("t0");
        tt2?.Play();
    }

    void ClickSetBtn()
    {
        PresenterMgr.Instance.OpenView("setting");
    }

    /// <summary>
    /// Values match _mode[0].
    /// </summary>
    enum DisplayMode
    {
        All = 0,        
        Top = 1,
        Bottom = 2,
        HideAll = 3,
    }
}

/// <summary>
/// Screen listing three challenge dungeons with the remaining daily attempts; each stage button is
/// locked or unlocked from a hint string stored in its user data.
/// </summary>
public class ChallengeView : BaseView {
    private Presenter _present;
    private ChallengeModel _model;
    private FairyGUI.GComponent _tip;
    public ChallengeView(string name) : base(name) {
    }
    /// <summary>
    /// The model must be fetched before base.Init, because the open event that reads it is hooked
    /// up here.
    /// </summary>
    public override bool Init(string name, Presenter pre) {
        this._present = pre;
        this._model = this._present.GetModel<ChallengeModel>();
        InitOnce();
        return base.Init(name, pre);
    }
    private void InitOnce() {
        // Event hookups
        this.ViewOpenEvent += new BaseView.delViewOpenEvent(this.OnViewOpen);
        this.ViewCloseEvent += new BaseView.delViewCloseEvent(this.OnViewClose);
    }
    private void OnViewOpen(BaseView v) {
        this.Init();
    }
    private void OnViewClose(BaseView v) {
        // Cleanup the view layer
        if (this._tip != null) this._tip.Dispose();
        this._tip = null;
    }
    private void Init() {
        // rest_times is nullable; a null value prints as an empty string.
        this.FGUIComp.GetChild("num").asTextField.text = this._model.ChallengeData.rest_times.ToString();
        // Description button event hookup
        this.FGUIComp.GetChild("btn_description").onClick.Add(new FairyGUI.EventCallback1(this.OnShowIndication));
        // Three buttons, named stage01 to stage03, map to dungeon ids 16100001 to 16100003.
        for (int i = 0; i < 3; ++i) {
            // Button helper reference
            var bt = this.FGUIComp.GetChild("stage0" + (i + 1)).asButton;
            const int dungeonId = 16100000;
            // Configure the click event of the button
            bt.onClick.Add(new FairyGUI.EventCallback1(this.OnClickLevel));
            // Define and store in the "data" property
            bt.data = dungeonId + (i + 1);
            // Check button locked state; read type|PveID|hint text
            this.CheckAndSetUnlockState(bt);
        }
    }
    /// <summary>
    /// The first click creates the pop-up and its mask; a later click only shows it again if it
    /// still exists.
    /// </summary>
    private void OnShowIndication(FairyGUI.EventContext context) {
        Singleton<TGInterface>.Instance.ClickButton(UIButtonID.ChallengeInfo);
        // Open the description pop-up page
        if (this._tip == null) {
            // Clone a clean object
            this._tip = FairyGUI.UIPackage.CreateObject("Challenge", "attributesdescription").asCom;
            // Set shadow for the object
            FairyGUI.GComponent mask = PresenterMgr.Instance.ShowMask(this._tip, true);
            // Get the pop-up component
            FairyGUI.GComponent pic = this._tip.GetChild("pop").asCom;
            // Set the close buttons event
            pic.GetChild("btn_close").onClick.Add(new FairyGUI.EventCallback0(this.OnCloseIndication));
            pic.GetChild("mask").onClick.Add(new FairyGUI.EventCallback0(this.OnCloseIndication));
            mask.onClick.Add(new FairyGUI.EventCallback0(this.OnCloseIndication));
        }
        // Display the page
        else this._tip.visible = true;
    }
    /// <summary>
    /// Both close paths dispose the pop-up and clear the field, so the next click rebuilds it.
    /// </summary>
    private void OnCloseIndication() {
        this._tip.Dispose();
        this._tip = null;
    }
    // Check detection + set lock state
    private bool CheckAndSetUnlockState(FairyGUI.GButton bt) {
        bool bRet = true;
        // Unlock info: type|level id|hint text
        string pveIDInfo = bt.baseUserData;
        // Clear mark loader
        var clear = bt.GetChild("clear").asLoader;
        // Clear display reset
        clear.url = "";
        if (!string.IsNullOrEmpty(pveIDInfo)) {
            FairyGUI.Controller controller = bt.GetController("status");
            string[] dataSplits = pveIDInfo.Split('|');
            // Split never returns an empty array, so this branch never runs; a hint without a '|'
            // fails at dataSplits[1] instead.
            if (dataSplits.Length == 0) {
                return false;
            }
            if (dataSplits[0] == "0") {
                // Cleared dungeon check
                int levelId = 0;
                if (int.TryParse(dataSplits[1], out levelId)) {
                    // Check if the prerequisite level has been completed
                    if (PresenterMgr.Instance.GetPresenter<LevelPresent>("level").CheckLevelHasFinish(levelId)) {
                        // Normal display
                        controller.selectedIndex = 0;
                        // Check the star for clearance
                        var data = this._present.GetModel<ChallengeModel>();
                        // Data search
                        int pveID = (int)bt.data;
                        for (int d = 0; d < data.ChallengeData.challenge_list.Count; d++) {
                            var item = data.ChallengeData.challenge_list[d];
                            // Data check
                            if (item.id.Value == pveID) {
                                // Star display
                                if (item.star == 1 || item.star == 2) {
                                    clear.url = "ui://Challenge/Ui_Challenge_img_clear01";
                                }else if (item.star > 2) {
                                    clear.url = "ui://Challenge/Ui_Challenge_img_clear02";
                                }
                            }
                        }

                    }else {
                        // Locked display
                        controller.selectedIndex = 1;

                        // The button stays locked, and the tip names the level that must be
                        // finished first.
                        bRet = false;
                        // Reverse lookup related text information
                        FairyGUI.GTextField tips = bt.GetChild("tips").asTextField;
                        config_level lvinfo = null;
                        if (Data.Levels.TryGetValue(levelId, out lvinfo)) {
                            // Locked text display
                            tips.SetVar("level", lvinfo.name).FlushVars();
                        }
                    }
                }
            }
        }
        return bRet;
    }
    /// <summary>
    /// Returns the name of the prerequisite level for a "0|levelId|..." hint, or an empty string if
    /// it cannot be resolved.
    /// </summary>
    private string GetUnlockDesc(string str) {
        if (string.IsNullOrEmpty(str)) {
            return "";
        }
        string[] dataSplits = str.Split('|');
        if (dataSplits.Length == 0) {
            return "";
        }
        if (dataSplits[0] == "0") {
            int levelId = 0;
            if (int.TryParse(dataSplits[1], out levelId)) {
                config_level lvinfo = null;
                if (Data.Levels.TryGetValue(levelId, out lvinfo)) {
                    return lvinfo.name;
                }
            }
        }
        return string.Empty;
    }
    // Click button click event
    private void OnClickLevel(FairyGUI.EventContext context) {
        // Remaining number of times check
        if (this._model.ChallengeData.rest_times.GetValueOrDefault() <= 0) {
            TipsManager.inst.ShowTipsByCode("challenge_notime");
            return;
        }
        var bt = context.sender as FairyGUI.GButton;
        // Locked check
        if (!this.CheckAndSetUnlockState(bt)) {
            // The third hint field is a language key whose format text takes the level name as
            // {0}, e.g. "0|1001|key" shows key's text with level 1001's name.
            string[] dataSplits = bt.baseUserData.Split('|');
            // How locked
            TipsManager.inst.ShowTips(string.Format(Data.GetLanguage(dataSplits[2]), GetUnlockDesc(bt.baseUserData)));
            return;
        }
        // Get data
        var pveID = (int)bt.data;
        // Parameters for the level info view, in order: difficulty 1, the dungeon id and the
        // default deck id (0 when null).
        object[] param = new object[] {
            1, //difficult
            pveID,
            this._model.ChallengeData.defalut_deck_id.GetValueOrDefault()
        };
        // Open dungeon preview page
        var view = PresenterMgr.Instance.OpenView("levelinfo", false);
        view.SetParam(param);
    }
}

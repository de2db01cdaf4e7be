/// <summary>
/// Shows the star-reward boxes of one chapter, whose number comes in as Param. Opening reads the
/// chapter, fills the box list through UpdateBoxInfo, which fills each box's reward list through
/// UpdateBoxRewardInfo, and shows earned over total stars. A claim click asks the level presenter
/// again whether the box can be taken and sends the request to the model. The "GetChapterBoxReward"
/// message is listened for only while the view is open, and it rebuilds the list so button states
/// follow the server reply.
/// </summary>
public class ChapterBoxView : BaseView {
    private int chapter;
    private int startIndex;
    private int maxIndex;
    private LevelPresent _present;
    public ChapterBoxView(string name) : base(name) {
    }
    public override bool Init(string name, Presenter pre) {
        _present = pre as LevelPresent;
        InitOnce();
        return base.Init(name, pre);
    }
    private void InitOnce() {
        // Event hookups
        this.ViewOpenEvent += new BaseView.delViewOpenEvent(this.OnViewOpen);
        this.ViewCloseEvent += new BaseView.delViewCloseEvent(this.OnViewClose);
    }
    private void OnViewOpen(BaseView v) {
        MessageCenter.AddMsgListener("GetChapterBoxReward", GetBoxRewardCallBack);
        this.Init();
    }
    private void OnViewClose(BaseView v) {
        MessageCenter.RemoveMsgListener("GetChapterBoxReward", GetBoxRewardCallBack);
    }
    private void Init() {
        this.FGUIComp.GetChild("btn_close").onClick.Add(ClickBack);
        this.FGUIComp.GetChild("mask").onClick.Add(ClickBack);
        // Param must hold a boxed int; any other type makes this cast throw.
        chapter = (int)Param;
        InitAllBoxList();
        InitCurGetStar();
    }
    private void InitAllBoxList() {
        // startIndex comes from the presenter and maxIndex from config; UpdateBoxInfo uses both to
        // rotate the order in which boxes are listed.
        startIndex = _present.GetChapterBoxNum(chapter);
        maxIndex = Data.GetChapterBoxNum(chapter);

        var list = FGUIComp.GetChild("reward").asList;
        list.itemRenderer = this.UpdateBoxInfo;
        // Setting the count to zero first drops the present items, so the refill runs
        // UpdateBoxInfo for every box again.
        list.numItems = 0;
        list.numItems = maxIndex;
    }
    private void InitCurGetStar() {
        int[] chapterGetAndMaxStars = _present.ChapterHasGetAndMaxStarNum(chapter);
        // Element 0 is the earned star count, tinted through the text's color tag, and element 1
        // is the chapter total.
        this.FGUIComp.GetChild("flagnum_total").asTextField.text = "[color=#fff048]" + chapterGetAndMaxStars[0] + "[/color]/" + chapterGetAndMaxStars[1];
    }
    private void UpdateBoxInfo(int index, FairyGUI.GObject obj) {
        // Item order is rotated to start after startIndex: with startIndex 2 and maxIndex 5, items
        // 0 to 4 get boxes 3, 4, 5, 1, 2.
        int starIndex = startIndex + index + 1;
        if (starIndex > maxIndex) { starIndex -= maxIndex; }
        obj.data = starIndex;

        var groupBox = obj.asCom;
        var rewardList = groupBox.GetChild("rewardlist").asList;
        // UpdateBoxRewardInfo reads this value back through its item's parent to find the box
        // config.
        rewardList.data = starIndex;
        config_chapter_star chapterBoxInfo = Data.Chapter_stars[new ChapterStar(chapter, starIndex)];
        rewardList.itemRenderer = this.UpdateBoxRewardInfo;
        rewardList.numItems = chapterBoxInfo.rewards.Length;
        groupBox.GetChild("flagnum").asTextField.text = chapterBoxInfo.star.ToString();
        var btnControl = groupBox.GetChild("btn_get").asButton.GetController("status");
        int canGetIndex = _present.CheckChapterBoxIndexCanGet(chapter, chapterBoxInfo);
        // Results 2 and 1 pick button states 2 and 1, and anything else picks 0; only state 2
        // makes the button untouchable and skips adding the click handler.
        if (canGetIndex == 2) {
            btnControl.SetSelectedIndex(2);
        }else if (canGetIndex == 1) {
            btnControl.SetSelectedIndex(1);
        } else { btnControl.SetSelectedIndex(0); }
        groupBox.GetChild("btn_get").data = starIndex;
        if (canGetIndex != 2) {
            groupBox.GetChild("btn_get").touchable = true;
            groupBox.GetChild("btn_get").onClick.Add(this.ClickGetBoxReward);
        }else {
            groupBox.GetChild("btn_get").touchable = false;
        }
    }
    private void UpdateBoxRewardInfo(int index, FairyGUI.GObject obj) {
        config_chapter_star chapterBoxInfo = Data.Chapter_stars[new ChapterStar(chapter, (int)obj.parent.data)];
        var groupBox = obj.asCom;
        groupBox.GetChild("icon_prop").asLoader.url = Data.Items[chapterBoxInfo.rewards[index][0]].icon;
        groupBox.GetChild("propnum01").text = chapterBoxInfo.rewards[index][1].ToString();
    }
    private void ClickBack() {
        this.Close();
    }
    private void ClickGetBoxReward(FairyGUI.EventContext ec) {
        Singleton<TGInterface>.Instance.ClickButton(UIButtonID.ChapterReward);
        int index = (int)(ec.sender as FairyGUI.GButton).data;
        config_chapter_star chapterBoxInfo = Data.Chapter_stars[new ChapterStar(chapter, index)];
        int canGetIndex = _present.CheckChapterBoxIndexCanGet(chapter, chapterBoxInfo);

        if (canGetIndex == 1) {
            // Request the box reward
            _present.GetModel<LevelModel>().C2S_ChapterBox(chapter,(int)(ec.sender as FairyGUI.GButton).data);
        }else if (canGetIndex == 0) {
            TipsManager.inst.ShowTips(Data.GetLanguage("common_cannot"));
        }
    }

    private void GetBoxRewardCallBack(KeyValuesUpdate kvu) {
        var list = FGUIComp.GetChild("reward").asList;
        InitAllBoxList();
    }
}

/// <summary>
/// Shows a stage picker: a full-screen view with a virtual list of 1000 numbered entries, a button
/// that switches the map to MapFight, and a back button that opens "main". Clicking an entry stores
/// that entry's index as defaultStageInd in ChooseStageModel, read from the data each rendered item
/// carries.
/// </summary>
public class ChooseStageView : BaseView {
    private FairyGUI.GList _list;

    public ChooseStageView(string name) : base(name) {
    }

    public override bool Init(string name, Presenter pre) {
        InitOnce();
        return base.Init(name, pre);
    }

    private void InitOnce() {
        // Event hookups
        this.ViewOpenEvent += new BaseView.delViewOpenEvent(this.OnViewOpen);
        this.ViewCloseEvent += new BaseView.delViewCloseEvent(this.OnViewClose);
    }

    private void OnViewClose(BaseView v) {
    }

    private void OnViewOpen(BaseView v) {
        this.Init();
    }

    private void Init() {
        this.FGUIComp.GetChild("n33").onClick.Add(new FairyGUI.EventCallback0(this.OnClick));
        this.FGUIComp.SetSize(FairyGUI.GRoot.inst.width, FairyGUI.GRoot.inst.height);
        this.FGUIComp.MakeFullScreen();

        var contentComp = this.FGUIComp.GetChild("n31").asCom;
        _list = contentComp.GetChild("n4").asList;
        this._list.itemRenderer = this.RenderListItem;
        // Virtual mode creates objects only for visible rows and calls RenderListItem as rows
        // scroll in, so 1000 items do not mean 1000 objects.
        this._list.SetVirtual();
        this._list.numItems = 1000;
        this._list.onClick.Add(new FairyGUI.EventCallback1(this.OnClickList));
        // Child 0 is the first item object created for the list; marking it selected highlights
        // the first stage on opening.
        var firstItem = _list.GetChildAt(0) as FairyGUI.GButton;
        firstItem.selected = true;

        FGUIComp.GetChild("n32").onClick.Add(onClickBack);
    }

    private void OnClick() {
        GameMap.ChangeMap<MapFight>();
    }

    private void onClickBack() {
        // This view closes only once the main view reports its open as complete.
        PresenterMgr.Instance.OpenView("main", false).OnComplete = delegate () { this.Close(); };
    }

    private void RenderListItem(int index, FairyGUI.GObject obj) {
        var item = obj as FairyGUI.GButton;

        item.GetChild("n12").text = string.Format("{0:D2}", index + 1);
        item.GetChild("n5").visible = false;

        FairyGUI.GImage[] stars = new FairyGUI.GImage[3];
        stars[0] = item.GetChild("n9").asImage;
        stars[1] = item.GetChild("n10").asImage;
        stars[2] = item.GetChild("n11").asImage;

        // The int overload excludes its upper bound, so 0 to 3 stars are shown; with rate 2 the
        // loop below shows stars 0 and 1 only.
        var rate = UnityEngine.Random.Range(0, 4);

        for (int i = 0; i < stars.Length; i++) {
            stars[i].visible = false;
        }
        for (int i = 0; i < stars.Length; i++) {
            stars[i].visible = rate > i;
        }

        item.GetChild("n13").visible = false;
        obj.data = index;
    }

    private void OnClickList(FairyGUI.EventContext context) {
        var obj = FairyGUI.GRoot.inst.touchTarget;
        // The touch target may be a child of an item rather than the item itself; only objects
        // with data, as set by RenderListItem, update the model.
        if (obj.data != null) {
            var p = _presenter as ChooseStagePresent;
            var mode = p.GetModel<ChooseStageModel>();
            mode.defaultStageInd = int.Parse(obj.data.ToString());
        }
    }

    private void OnClickItem(FairyGUI.EventContext context) {
        var obj = FairyGUI.GRoot.inst.touchTarget;
        var p = _presenter as ChooseStagePresent;
        var mode = p.GetModel<ChooseStageModel>();
        mode.defaultStageInd = int.Parse(obj.data.ToString());
    }
}

/*
 * Shows every configured card in a scrolling list, with owned cards first, and draws each row's
 * art, level, step, upgrade hint and fragment progress, plus the formation grid for troop and hero
 * cards. Each time the view opens, Init rebuilds and sorts the card list from the config table.
 * The list then calls InitList for each row, passing an index into that sorted list. Each row's
 * data holds its config_card, which the click and long-press handlers read to open the card info
 * view or the common view. The card info and team views close this view when they complete.
 */
using System;
using System.Collections.Generic;
using FairyGUI;
using protobuf;
using UnityEngine;

public class CardGroupView : BaseView
{
    private CardGroupPresent _present = null;
    private CardGroupModel _model = null;
    private UserModel _um = null;
    private List<config_card> _allCards = null;
    private GList _cardList = null;

    public CardGroupView(string name) : base(name)
    {
    }
    public override bool Init(string name, Presenter pre)
    {
        // _present must be a CardGroupPresent, because InitOnce reads its model right away.
        _present = pre as CardGroupPresent;
        InitOnce();
        return base.Init(name, pre);
    }

    void InitOnce()
    {
        _model = _present.GetModel<CardGroupModel>();

        // Subscribed once here, so Init runs on every open and the ordering and progress reflect
        // the current model.
        ViewOpenEvent += OnViewOpen;
        ViewCloseEvent += OnViewClose;
    }

    private void OnViewOpen(BaseView v)
    {
        Init();
    }

    private void OnViewClose(BaseView v)
    {
    }

    private void Init()
    {
        // A copy of the config table's cards that InitList indexes into after sorting; numItems
        // below uses the table's count, which matches this copy's length.
        _allCards = new List<config_card>(Data.Cards.Values);
        
        _allCards.Sort(Sort);
        _um = PresenterMgr.Instance.GetPresenter<UserPresent>("user").GetModel();
        FGUIComp.GetChild("btn_formation").asButton.onClick.Add(OnTeamBt);
        _cardList = FGUIComp.GetChild("cardlist").asList;
        _cardList.itemRenderer = InitList;
        _cardList.numItems = Data.Cards.Count;
    }
    
    /// <summary>
    /// Comparer that puts owned cards before unowned, then higher level first, then higher quality
    /// first, then lower id first. For example, an owned level-3 card sorts above an owned level-1
    /// card, and two unowned cards of equal quality are ordered by id.
    /// </summary>
    private int Sort(config_card a,config_card b)
    {
	    pbCard cardA = _model.GetCard(a.id);
	    pbCard cardB = _model.GetCard(b.id);
	    // Owned maps to 0 and unowned to 1, so an ascending comparison puts owned cards first.
	    int aHas = _model.IsHasCard(a.id) ? 0 : 1;
	    int bHas = _model.IsHasCard(b.id) ? 0 : 1;
	    int aLv = cardA == null ? 0 : cardA.lv ?? 0;
	    int bLv = cardB == null ? 0 : cardB.lv ?? 0;
	    if (aHas != bHas)
		    return aHas.CompareTo(bHas);
	    if (aLv != bLv)
		    return aLv.CompareTo(bLv) * -1;
	    if (a.quality != b.quality)
		    return a.quality.CompareTo(b.quality) * -1;
	    return a.id.CompareTo(b.id);
    }
    
    /// <summary>
    /// Renders entry ind of _allCards into row g; texts and controllers are reset on every call
    /// because a recycled row may have shown another card.
    /// </summary>
    private void InitList(int ind, GObject g)
    {
	    var item = g as GButton;
	    var barstatus = item.GetController("barstatus");
	    var hasOne = item.GetChild("bar_unfull").asProgress;
	    var full = item.GetChild("bar_full").asProgress;
	    config_card org = _allCards[ind];

	    item.GetChild("hero").asLoader.url = org.avatar;
	    item.GetChild("name").asTextField.text = org.name;

	    pbCard card = _model.GetCard(org.id);
	    //等级
	    var level = item.GetChild("level").asTextField;
	    level.text = "";
	    //阶位
	    var _class = item.GetChild("class").asTextField;
	    _class.text = "";

	    var compositecontroller = item.GetController("composite");
	    var upgradecontroller = item.GetController("upgrade");
	    var status = item.GetController("status");

	    item.GetChild("btm_name").asLoader.url = "ui://Common/Ui_Common_icon_cardinfo_00" + org.quality;

	    item.GetChild("btm_card").asLoader.url = "ui://Common/Ui_Common_icon_cardbtm_00" + org.quality;
	    item.GetChild("btm_card").asLoader.url = "ui://Common/Ui_Common_icon_cardbtm_00" + org.quality;

	    DXSubType subtype = GameUtil.GetSubType(org.id);
	    int id = org.id;
	    
	    //当前等级
	    int curLv = card != null ? card.lv ?? 0 : 1;
	    //满级
	    int maxLv = _present.GetMaxLv(id);
	    //等级上限
	    int nextLv = curLv + 1;
	    // Clamps the next level to the max level so the cost lookup stays in range; for example,
	    // curLv 5 and maxLv 5 gives nextLv 5.
	    if (nextLv > maxLv)
	    {
		    nextLv = maxLv;
	    }

	    //升级或升级所消耗的碎片数量
	    int needFragment = 0;
	    //如果是技能卡
	    if (subtype == DXSubType.Skill)
	    {
		    status.selectedIndex = 0;
		    needFragment = Data.GetSkillUnit(id, nextLv).level_cost_frag;
	    }
	    else if (subtype == DXSubType.Troop || subtype == DXSubType.Hero)
	    {
		    item.GetChild("formationbtmquality").asLoader.url = "ui://Common/Ui_Common_icon_cardformationgbtm_00" + org.quality;
		    status.selectedIndex = 1;
		    var formation = item.GetChild("formation").asGroup;
		    config_card_unit unit = Data.GetCardUnit(org.id, curLv);
		    needFragment = Data.GetCardUnit(id, nextLv).level_cost_frag;
		    // Uses the card's queue_id when the card is owned, otherwise the unit's first queue;
		    // the lookup below falls back to the first queue when this one returns null.
		    int qid = card != null ? card.queue_id ?? 0 : unit.queue[0];
		    var queue = Data.GetTroopByQueue(unit.id, unit.level, qid);
		    if (queue==null)
		    {
			    queue = Data.GetTroopByQueue(unit.id, unit.level, unit.queue[0]);
		    }
		    
		    var pos = queue.GetTroopsInfoByUI();
		    // The origin cell is always added, so the centre frame is lit alongside the troop
		    // positions.
		    pos.Add(Vector2Int.zero);
		    List<GObject> frames = new List<GObject>();
		    for (var i = 0; i < 9; i++)
		    {
			    frames.Add(item.GetChildInGroup(formation, "formation0" + (i + 1)));
		    }
		    
		    // Each frame slot is shown only if its grid position equals one of the collected
		    // positions.
		    for (var i = 0; i < GameConst.FormationPos.Count; i++)
		    {
			    frames[i].visible = false;
			    var pp = GameConst.FormationPos[i];
			    for (var j = 0; j < pos.Count; j++)
			    {
				    if (pos[j] == pp)
				    {
					    frames[i].visible = true;
				    }
			    }
		    }
	    }

	    
	    if (subtype == DXSubType.Skill)
	    {
		    item.GetChild("skillbtm").asLoader.url = "ui://Common/Ui_Common_icon_cardskillbtm_00" + org.quality;
		    status.selectedIndex = 0;
		    item.GetChild("skillbtm").asLoader.url = "ui://Common/Ui_Common_icon_cardskillbtm_00" + org.quality;
	    }
	    else
	    {
		    status.selectedIndex = 1;
	    }

	    //是否已经获得
	    if (card!=null)
	    {
		    // A card entry with lv 0 selects the composite state instead of showing level, step
		    // and the upgrade hint.
		    if (card.lv>0)
		    {
			    compositecontroller.selectedIndex = 0;
			    level.text = card.lv + "级";
			    if (card.step != null && card.step > 0)
			    {
				    _class.text = "+" + card.step;
			    }
			    else
			    {
				    _class.text = "";
			    }

			    int canUpgrade = (int)_present.CanUpgrade(org);

			    // A CanUpgrade result of 0 selects the upgrade state and plays transition t0.
			    if (canUpgrade == 0)
			    {
				    upgradecontroller.selectedIndex = 0;
				    item.GetTransition("t0").Play();
			    }
			    else
			    {
				    upgradecontroller.selectedIndex = 1;
			    }
		    }
		    else
		    {
			    compositecontroller.selectedIndex = 1;
		    }

		    var _status = full.GetController("status");
		    //如果已经是等级上限了
		    if (curLv >= maxLv)
		    {
			    barstatus.selectedIndex = 1;
			    full.value = full.max;
			    _status.selectedIndex = 1;
		    }
		    else
		    {
			    //是否已经获得的碎片够兑换
			    if ((card.frag ?? 0) >= needFragment)
			    {
				    barstatus.selectedIndex = 1;
				    full.min = 0;
				    full.max = needFragment;
				    //碎片进度
				    full.value = (card.frag ?? 0);
				    _status.selectedIndex = 0;
			    }
			    else
			    {
				    barstatus.selectedIndex = 0;
				    hasOne.min = 0;
				    hasOne.max = needFragment;
				    //碎片进度
				    hasOne.value = (card.frag ?? 0);
			    }
		    }
	    }
	    else
	    {
		    // Unowned cards show an empty bar with a max of 1 and the non-upgrade state.
		    compositecontroller.selectedIndex = 1;
		    upgradecontroller.selectedIndex = 1;
		    barstatus.selectedIndex = 0;
		    hasOne.min = 0;
		    hasOne.max = 1;
		    hasOne.value = 0;
	    }

	    // A null item.data marks a row that has never been rendered; afterwards it holds the row's
	    // config_card.
	    bool firstRender = item.data == null;
	    item.data = org;
	    // Rows are recycled, so the click handler and the long-press gesture are added only on a
	    // row's first render.
	    if (firstRender)
	    {
		    item.onClick.Add(OnItemClick);
		    var press = new LongPressGesture(item) {once = true, trigger = 0.5f};
		    press.onAction.Add(OnLongPress);
	    }
    }
    
    private void OnItemClick(EventContext context)
    {
        // obj.data is the config_card set in InitList, and it is passed along with the whole
        // sorted list.
        var obj = context.sender as GButton;
        var view = PresenterMgr.Instance.OpenView("cardinfo", true);
        List<object> _params = new List<object>();
        _params.Add(obj.data);
        _params.Add(_allCards);
        view.SetParam(_params);
        view.OnComplete = () =>
        {
	        Close();
        };
    }

    private void OnTeamBt()
    {
        var view = PresenterMgr.Instance.OpenView("team",true);
        view.OnComplete = () =>
        {
	        Close();
        };
    }
    
    private void OnLongPress(EventContext context)
    {
        // A long press during a scroll drag is ignored. Otherwise dragging is cancelled and the
        // touch's pending click is dropped, so OnItemClick does not also fire.
        if (_cardList.scrollPane.isDragged)
            return;
        _cardList.scrollPane.CancelDragging();

        LongPressGesture press = context.sender as LongPressGesture;
        Stage.inst.CancelClick(context.inputEvent.touchId);
        object o = press.host.data;
        config_card card = o as config_card;
        // press.host is the row the gesture was created on in InitList, so its data is that row's
        // config_card.
        PresenterMgr.Instance.OpenView("common", false).SetParam(card.id);
    }
}

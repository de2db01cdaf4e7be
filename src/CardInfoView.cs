/*
 * Shows one card's detail page and lets the player level it, break it, pick its troop shape and
 * step through a card list. Init subscribes the open and close handlers. On each open the view
 * registers message listeners and button clicks, reads the card and list from Param, then calls
 * Refresh. Refresh redraws everything from the card model and config rows, then fans out to
 * RefreshAttributes, RefreshSkills and the troop list, whose items RenderTroop draws from _queues.
 * Upgrade clicks go through CardGroupPresent.CanUpgrade before the model is asked. A later
 * UpdateCard or UserInfoChange message runs Refresh again.
 */
using System.Collections.Generic;
using FairyGUI;
using protobuf;
using UnityEngine;

/// <summary>
/// One card in detail; Param is {config_card, List&lt;config_card&gt;}, the list being the collection
/// order that "btn_left"/"btn_right" step through. Children: "hero" (avatar), "name", "level",
/// "class" (break step), "bar" with "fragnum" (fragments for the next level), "costnum" (the next
/// level's currency cost), "HPnum"/"ATKnum"/"DEFnum"/"ATKSPDnum", "skill01".."skill03" each with
/// "skilldescription", "troopslist" (the troop shapes of a unit card), "btn_upgrade", "btn_break",
/// "btn_close"; controllers "status" (0 skill card, 1 unit card) and "owned" (0 not owned, 1 owned).
/// </summary>
public class CardInfoView : BaseView
{
    /// <summary>
    /// One skill of a card for display: Config is a TinySkill.config_skill or a config_passive,
    /// Star the card star at which it opens.
    /// </summary>
    public class SkillItem
    {
        /// <summary>
        /// A star of 0 or below is skipped in RefreshSkills, and any star above 3 shares the third
        /// slot.
        /// </summary>
        public int Star;
        public object Config;
    }

    private CardGroupPresent _cardPresent;
    private CardGroupModel _cardModel;
    private config_card _card;
    private List<config_card> _cards;
    /// <summary>
    /// Queue ids of the card at its shown level, one per troop list item. Refresh always assigns a
    /// non-null array, so RenderTroop can index it.
    /// </summary>
    private int[] _queues = new int[0];

    public CardInfoView(string name) : base(name)
    {
    }

    /// <summary>
    /// InitOnce runs before the base Init. It looks up the card presenter and its model and
    /// subscribes the open and close handlers.
    /// </summary>
    public override bool Init(string name, Presenter pre)
    {
        InitOnce();
        return base.Init(name, pre);
    }

    private void InitOnce()
    {
        _cardPresent = PresenterMgr.Instance.GetPresenter<CardGroupPresent>(AllView.CardGroupP);
        _cardModel = _cardPresent.GetModel<CardGroupModel>();
        ViewOpenEvent += OnViewOpen;
        ViewCloseEvent += OnViewClose;
    }

    private void OnViewOpen(BaseView v)
    {
        // Both messages lead to OnCardChange. OnViewClose removes these listeners, so a closed
        // view stops refreshing.
        MessageCenter.AddMsgListener("UpdateCard", OnCardChange);
        MessageCenter.AddMsgListener("UserInfoChange", OnCardChange);
        FGUIComp.GetChild("btn_close").onClick.Add(OnClickClose);
        FGUIComp.GetChild("btn_upgrade").onClick.Add(OnClickUpgrade);
        FGUIComp.GetChild("btn_break").onClick.Add(OnClickBreak);
        FGUIComp.GetChild("btn_left").onClick.Add(OnClickLeft);
        FGUIComp.GetChild("btn_right").onClick.Add(OnClickRight);
        // The list calls RenderTroop for each item once Refresh sets numItems.
        FGUIComp.GetChild("troopslist").asList.itemRenderer = RenderTroop;

        // Param must be a List<object> whose first element is the config_card. The optional second
        // element is the navigation list; without it, both arrows stay hidden.
        List<object> param = Param as List<object>;
        _card = param[0] as config_card;
        _cards = param.Count > 1 ? param[1] as List<config_card> : null;
        Refresh();
    }

    private void OnViewClose(BaseView v)
    {
        MessageCenter.RemoveMsgListener("UpdateCard", OnCardChange);
        MessageCenter.RemoveMsgListener("UserInfoChange", OnCardChange);
    }

    /// <summary>
    /// A null update, or a payload that is not a pbCard, refreshes anyway. A pbCard for a different
    /// card is ignored.
    /// </summary>
    private void OnCardChange(KeyValuesUpdate kvu)
    {
        pbCard card = kvu == null ? null : kvu.Values as pbCard;
        if (card == null || card.id == _card.id)
        {
            Refresh();
        }
    }

    private void Refresh()
    {
        pbCard owned = _cardModel.GetCard(_card.id);
        // A card counts as owned only with a positive level. An unowned card is shown at level 1.
        bool has = owned != null && owned.lv.GetValueOrDefault() > 0;
        int lv = has ? owned.lv.Value : 1;
        int maxLv = _cardPresent.GetMaxLv(_card.id);
        // nextLv is capped at maxLv. For example, lv 3 with maxLv 5 gives 4, and lv 5 gives 5, so
        // a maxed card reads its own row's costs.
        int nextLv = lv + 1 > maxLv ? maxLv : lv + 1;
        bool isSkill = GameUtil.GetSubType(_card.id) == DXSubType.Skill;

        FGUIComp.GetController("status").selectedIndex = isSkill ? 0 : 1;
        FGUIComp.GetController("owned").selectedIndex = has ? 1 : 0;
        FGUIComp.GetChild("hero").asLoader.url = _card.avatar;
        FGUIComp.GetChild("name").text = _card.name;
        FGUIComp.GetChild("level").text = lv + "级";
        // The break step shows as "+step" only for an owned card whose step is above 0; otherwise
        // it is blank.
        FGUIComp.GetChild("class").text = has && owned.step.GetValueOrDefault() > 0 ? "+" + owned.step : "";

        int needFrag;
        int[][] needOther;
        if (isSkill)
        {
            // A missing next-level row gives a fragment cost of 0 and no currency cost instead of
            // failing.
            config_card_skill next = Data.GetSkillUnit(_card.id, nextLv);
            needFrag = next == null ? 0 : next.level_cost_frag;
            needOther = next == null ? null : next.level_cost_other;
        }
        else
        {
            config_card_unit next = Data.GetCardUnit(_card.id, nextLv);
            needFrag = next == null ? 0 : next.level_cost_frag;
            needOther = next == null ? null : next.level_cost_other;
        }
        int frag = has ? owned.frag.GetValueOrDefault() : 0;
        GProgressBar bar = FGUIComp.GetChild("bar").asProgress;
        bar.min = 0;
        // A fragment cost of 0 would leave the bar with no range, so max falls back to 1. At max
        // level the bar is drawn full and the count reads MAX.
        bar.max = needFrag > 0 ? needFrag : 1;
        bar.value = lv >= maxLv ? bar.max : frag;
        FGUIComp.GetChild("fragnum").text = lv >= maxLv ? "MAX" : frag + "/" + needFrag;
        // Only the first currency pair's amount is shown. For example, [[2,500]] shows 500. It
        // shows 0 when there is no pair, the pair is too short, or the card is maxed.
        FGUIComp.GetChild("costnum").text = needOther != null && needOther.Length > 0 && needOther[0].Length > 1 && lv < maxLv ? needOther[0][1].ToString() : "0";

        RefreshAttributes(isSkill, lv);
        RefreshSkills(isSkill, lv);

        GList troops = FGUIComp.GetChild("troopslist").asList;
        config_card_unit unit = isSkill ? null : Data.GetCardUnit(_card.id, lv);
        // Skill cards have no troop shapes, so their list is emptied.
        _queues = unit == null || unit.queue == null ? new int[0] : unit.queue;
        troops.numItems = _queues.Length;

        // With no list, or a card not found in it, ind is -1 and both arrows hide. The ind >= 0
        // test also keeps _cards.Count from being read when the list is null. With 3 cards, ind 1
        // shows both arrows.
        int ind = _cards == null ? -1 : _cards.IndexOf(_card);
        FGUIComp.GetChild("btn_left").visible = ind > 0;
        FGUIComp.GetChild("btn_right").visible = ind >= 0 && ind < _cards.Count - 1;
    }

    /// <summary>
    /// For a skill card, or a unit whose attribute row is missing, this returns early and the stat
    /// labels keep their previous text.
    /// </summary>
    private void RefreshAttributes(bool isSkill, int lv)
    {
        if (isSkill)
        {
            return;
        }
        config_card_unit unit = Data.GetCardUnit(_card.id, lv);
        if (unit == null || !Data.Attributes.ContainsKey(unit.attribute))
        {
            return;
        }
        FGUIComp.GetChild("HPnum").text = AttributeUtils.GetAttributeValue(unit, lv, AttributeType.Hp).ToString();
        FGUIComp.GetChild("ATKnum").text = AttributeUtils.GetAttributeValue(unit, lv, AttributeType.Attack).ToString();
        FGUIComp.GetChild("DEFnum").text = AttributeUtils.GetAttributeValue(unit, lv, AttributeType.Defense).ToString();
        // Attack speed is shown as the text from GameUtil.GetAttackSpeedDesc, not as the raw
        // number.
        FGUIComp.GetChild("ATKSPDnum").text = GameUtil.GetAttackSpeedDesc(AttributeUtils.GetAttributeValue(unit, lv, AttributeType.AttackSpeed));
    }

    /// <summary>
    /// A skill card shows its description in skill01. A unit card lists its active and passive
    /// skills by the star that opens them: star 1 in skill01, star 2 in skill02, higher in skill03.
    /// </summary>
    private void RefreshSkills(bool isSkill, int lv)
    {
        // All three slots are hidden first, so slots with no skill for this card stay hidden after
        // showing another card.
        for (int i = 0; i < 3; i++)
        {
            FGUIComp.GetChild("skill0" + (i + 1)).visible = false;
        }
        if (isSkill)
        {
            config_card_skill skill = Data.GetSkillUnit(_card.id, lv);
            string desc = _card.desc;
            // The card description is a format string whose {0}, {1}, ... take the first value of
            // each attribute row. For example, "Deals {0}" with [[120]] gives "Deals 120". With no
            // attribute rows, the text is shown as written.
            if (skill != null && skill.attribute != null && skill.attribute.Length > 0)
            {
                object[] args = new object[skill.attribute.Length];
                for (int i = 0; i < skill.attribute.Length; i++)
                {
                    args[i] = skill.attribute[i][0];
                }
                desc = string.Format(_card.desc, args);
            }
            SetSkillText(1, desc);
            return;
        }
        config_card_unit unit = Data.GetCardUnit(_card.id, lv);
        if (unit == null)
        {
            return;
        }
        List<SkillItem> items = new List<SkillItem>();
        if (unit.skills != null)
        {
            for (int i = 0; i < unit.skills.Length; i++)
            {
                TinySkill.config_skill config;
                // Each skills and passive_skills row is [id, star]. Ids missing from their table
                // are dropped without notice.
                if (TinySkill.SkillData.Skill.TryGetValue(unit.skills[i][0], out config))
                {
                    items.Add(new SkillItem { Star = unit.skills[i][1], Config = config });
                }
            }
        }
        if (unit.passive_skills != null)
        {
            for (int i = 0; i < unit.passive_skills.Length; i++)
            {
                config_passive config;
                if (Data.AllPassive.TryGetValue(unit.passive_skills[i][0], out config))
                {
                    items.Add(new SkillItem { Star = unit.passive_skills[i][1], Config = config });
                }
            }
        }
        // Later items overwrite earlier ones in the same slot. Because passives are appended after
        // actives, a passive and an active at the same star show the passive. Stars 3 and 5 both
        // land in skill03.
        for (int i = 0; i < items.Count; i++)
        {
            if (items[i].Star <= 0)
            {
                continue;
            }
            int slot = items[i].Star > 3 ? 3 : items[i].Star;
            config_passive passive = items[i].Config as config_passive;
            SetSkillText(slot, passive != null ? passive.des : (items[i].Config as TinySkill.config_skill).describe);
        }
    }

    private void SetSkillText(int slot, string text)
    {
        GObject skill = FGUIComp.GetChild("skill0" + slot);
        skill.visible = true;
        // A slot may be a group, whose children belong to the parent component, or a component
        // that holds its own skilldescription child.
        GObject desc = skill.asGroup != null ? FGUIComp.GetChildInGroup(skill.asGroup, "skilldescription") : skill.asCom.GetChild("skilldescription");
        desc.text = text;
    }

    /// <summary>
    /// One troop shape: the formation frames of the queue, selected when it is the card's shape.
    /// </summary>
    private void RenderTroop(int index, GObject obj)
    {
        GButton item = obj.asButton;
        int queueId = _queues[index];
        pbCard owned = _cardModel.GetCard(_card.id);
        // An unowned card, or an owned card with no level value, reads its troops at level 1.
        int lv = owned == null ? 1 : owned.lv.GetValueOrDefault(1);
        // With no chosen queue (card unowned, or queue_id 0), the first queue counts as selected.
        // _queues is not empty here, because numItems equals its length.
        int current = owned == null || owned.queue_id.GetValueOrDefault() == 0 ? _queues[0] : owned.queue_id.Value;
        item.data = queueId;
        item.selected = queueId == current;
        TroopsEditor.Troops troops = Data.GetTroopByQueue(_card.id, lv, queueId);
        List<Vector2Int> pos = troops == null ? new List<Vector2Int>() : troops.GetTroopsInfoByUI();
        // Position (0,0) is always marked, along with the troop's own positions.
        pos.Add(Vector2Int.zero);
        // Only the first nine formation positions can light a frame, named formation01 to
        // formation09. Frames that don't exist are skipped.
        for (int i = 0; i < GameConst.FormationPos.Count && i < 9; i++)
        {
            GObject frame = item.GetChild("formation0" + (i + 1));
            if (frame != null)
            {
                frame.visible = pos.Contains(GameConst.FormationPos[i]);
            }
        }
        item.onClick.Add(OnClickTroop);
    }

    private void OnClickTroop(EventContext context)
    {
        // The queue id is the value stored in item.data by RenderTroop.
        int queueId = (int)(context.sender as GObject).data;
        pbCard owned = _cardModel.GetCard(_card.id);
        if (owned == null || owned.lv.GetValueOrDefault() <= 0)
        {
            TipsManager.inst.ShowTipsByCode("card_not_owned");
            return;
        }
        // Picking the shape already chosen sends nothing. Otherwise a pbCard with only id and
        // queue_id goes to the model.
        if (owned.queue_id.GetValueOrDefault() == queueId)
        {
            return;
        }
        pbCard change = new pbCard();
        change.id = _card.id;
        change.queue_id = queueId;
        _cardModel.C2S_ChangeTroop(change);
    }

    private void OnClickUpgrade()
    {
        // The click is reported before the check, so it counts even when the upgrade is refused.
        Singleton<TGInterface>.Instance.ClickButton(UIButtonID.CardLevelUp);
        CardGroupPresent.UpgradeState state = _cardPresent.CanUpgrade(_card);
        switch (state)
        {
            case CardGroupPresent.UpgradeState.CanUpgrade:
                _cardModel.C2S_Upgrade(_card.id);
                break;
            case CardGroupPresent.UpgradeState.NotOwned:
                TipsManager.inst.ShowTipsByCode("card_not_owned");
                break;
            case CardGroupPresent.UpgradeState.MaxLevel:
                TipsManager.inst.ShowTipsByCode("card_max_level");
                break;
            case CardGroupPresent.UpgradeState.LackFragment:
                TipsManager.inst.ShowTipsByCode("card_lack_frag");
                break;
            // The only remaining state is LackCurrency, which always shows the gold shortage tip.
            default:
                TipsManager.inst.ShowTipsByCode("not_enough_currency_" + (int)DXSubType.Gold);
                break;
        }
    }

    private void OnClickBreak()
    {
        // Only ownership is checked before the break request is sent.
        pbCard owned = _cardModel.GetCard(_card.id);
        if (owned == null || owned.lv.GetValueOrDefault() <= 0)
        {
            TipsManager.inst.ShowTipsByCode("card_not_owned");
            return;
        }
        _cardModel.C2S_UpgradeStep(_card.id);
    }

    /// <summary>
    /// The index is looked up again on each click, so stepping starts from the card currently
    /// shown. At either end of the list nothing changes.
    /// </summary>
    private void OnClickLeft()
    {
        int ind = _cards == null ? -1 : _cards.IndexOf(_card);
        if (ind > 0)
        {
            _card = _cards[ind - 1];
            Refresh();
        }
    }

    private void OnClickRight()
    {
        int ind = _cards == null ? -1 : _cards.IndexOf(_card);
        if (ind >= 0 && ind < _cards.Count - 1)
        {
            _card = _cards[ind + 1];
            Refresh();
        }
    }

    private void OnClickClose()
    {
        Close();
    }
}

/*
 * Shows the card just drawn, whose id is the first element of the object[] in Param. It fills the
 * name, the colored quality label, the illustration and the description, and builds a small card
 * face through InitCard. For hero and troop cards it also fills target types and up to three skill
 * slots from level-1 data. Quality-numbered backgrounds are set, then the "get" transition plays;
 * its "finish" hook sets _isTransitionComplete and turns touch back on for the UI root. The mask
 * closes the view only after that flag is set, so a tap cannot cut the animation short.
 */
using System;
using System.Collections.Generic;

public class DrawCardResultView : BaseView {
    private Presenter _present;

    public DrawCardResultView(string name) : base(name) {
    }
    public override bool Init(string name, Presenter pre) {
        _present = pre;
        InitOnce();
        return base.Init(name, pre);
    }

    private void InitOnce() {
        // Event hookups
        this.ViewOpenEvent += new BaseView.delViewOpenEvent(this.OnViewOpen);
        this.ViewCloseEvent += new BaseView.delViewCloseEvent(this.OnViewClose);
    }

    private void OnViewOpen(BaseView v) {
        Init();
    }

    private void OnViewClose(BaseView v) {
        
    }
    /// <summary>
    /// False from Init until the "get" transition reaches its finish label; OnClose checks it
    /// before closing.
    /// </summary>
    private bool _isTransitionComplete;
    private void Init() {
        _isTransitionComplete = false;
        var mask = this.FGUIComp.GetChild("mask").asCom;
        mask.onClick.Add(OnClose);
        // Stretching the mask to full screen makes a tap anywhere reach OnClose.
        mask.MakeFullScreen();
        
        var cardGroupModel = PresenterMgr.Instance.GetPresenter<CardGroupPresent>("cardgroup").GetModel<CardGroupModel>();
        // Param must be an object[] whose first element converts to an int card id.
        object[] param = this.Param as object[];
        int cardId = Convert.ToInt32(param[0]);
        Convert.ToInt32(param[1]);
        var cardInGroup = cardGroupModel.GetCard(cardId);
        // Descriptions below use level-1 unit data, while InitCard shows the owned level
        // separately.
        int lv = 1;

        var name = (FGUIComp.GetChild("name")as FairyGUI.GTextField);
        var className = (FGUIComp.GetChild("class") as FairyGUI.GTextField);
        var icon = FGUIComp.GetChild("icon").asLoader;

        DXSubType subType = GameUtil.GetSubType(cardId);
        config_card cardData = null;
        // Controller page 1 is the skill layout and page 0 serves every other sub type.
        FGUIComp.GetController("type").selectedIndex = subType == DXSubType.Skill ? 1 : 0;
        if (Data.Cards.TryGetValue(cardId, out cardData)) {
            name.text = cardData.name;
            // The language key is built from the quality number, so quality 3 reads
            // "card_quality_3"; the text is then wrapped in that quality's color format.
            string quality = Data.GetLanguage($"card_quality_{cardData.quality}");
            className.text = string.Format(GameUtil.GetQualityColorFormat(cardData.quality), quality);
            FairyGUI.GGroup subGroup = null;
            if (subType == DXSubType.Skill) {
                var subCard = FGUIComp.GetChild("scard").asCom;
                InitCard(subCard, cardId);
                config_card_skill skillUnit = Data.GetSkillUnit(cardId, lv);
                subGroup = FGUIComp.GetChild("description_skill").asGroup;
                // With no unit data for the skill, the illustration and description stay unset.
                if (skillUnit != null) {
                    icon.url = cardData.lie;
                    var sDescription = FGUIComp.GetChildInGroup(subGroup, "sdescription").asTextField;
                    if (skillUnit.attribute.Length == 0) {
                        sDescription.text = cardData.desc;
                    }else {
                        // The first value of each attribute row fills the matching {0}, {1} and
                        // later placeholders of the card description, in row order.
                        object[] args = new object[skillUnit.attribute.Length];
                        for (int i = 0; i < skillUnit.attribute.Length; i++) {
                            int attr = skillUnit.attribute[i][0];
                            args[i] = attr;
                        }
                        sDescription.text = string.Format(cardData.desc, args);
                    }
                }
            }else{
                var heroUnit = Data.GetCardUnit(cardId, lv);
                subGroup = FGUIComp.GetChild("description_hero").asGroup;
                if (heroUnit != null) {
                    var hDescription = FGUIComp.GetChildInGroup(subGroup, "hdescription").asTextField;
                    hDescription.text = cardData.desc;
                    icon.url = cardData.lie;
                    string target = "";
                    // One target type gives its own language text, so [1] gives att_type1; two
                    // give att_type0 and att_type1 joined by a slash, and any other length leaves
                    // the text empty after the label.
                    if (heroUnit.att_target.Length == 2) {
                        target = Data.GetLanguage("att_type0") + "/" + Data.GetLanguage("att_type1");
                    }else if (heroUnit.att_target.Length == 1) {
                        target = Data.GetLanguage($"att_type{heroUnit.att_target[0]}");
                    }
                    FGUIComp.GetChild("target").asTextField.text = Data.GetLanguage("target") + ":" + target;
                    var hCard = FGUIComp.GetChild("hcard").asCom;
                    InitCard(hCard, cardId);

                    var availableSkillInfo = new List<CardInfoView.SkillItem>();
                    var availablePassiveInfo = new List<CardInfoView.SkillItem>();

                    // Skills
                    if (heroUnit.skills != null) {
                        // Each row is [id, star]: star above 1 goes to availableSkillInfo, star 1
                        // to availablePassiveInfo, and rows with lower stars or unknown ids are
                        // skipped.
                        for (int index = 0; index < heroUnit.skills.Length; index++) {
                            TinySkill.config_skill config = null;
                            var skillItem = new CardInfoView.SkillItem();
                            skillItem.Star = heroUnit.skills[index][1];
                            if (heroUnit.skills[index][1] > 1) {
                                if (TinySkill.SkillData.Skill.TryGetValue(heroUnit.skills[index][0], out config)) {
                                    skillItem.Config = config;
                                    availableSkillInfo.Add(skillItem);
                                }
                            }else if (heroUnit.skills[index][1] == 1) { //skill1
                                if (TinySkill.SkillData.Skill.TryGetValue(heroUnit.skills[index][0], out config)) {
                                    skillItem.Config = config;
                                    availablePassiveInfo.Add(skillItem);
                                }
                            }
                        }
                    }
                    // Passive skills
                    if (heroUnit.passive_skills != null) {
                        // Passive rows share the same layout and split but are looked up in
                        // Data.AllPassive, so each list can hold both config types.
                        for (int index = 0; index < heroUnit.passive_skills.Length; index++) {
                            var skillItem = new CardInfoView.SkillItem();
                            skillItem.Star = heroUnit.passive_skills[index][1];
                            config_passive config = null;
                            if (heroUnit.passive_skills[index][1] > 1) {
                                if (Data.AllPassive.TryGetValue(heroUnit.passive_skills[index][0], out config)) {
                                    skillItem.Config = config;
                                    availableSkillInfo.Add(skillItem);
                                }
                            } else if (heroUnit.passive_skills[index][1] == 1)
                            { //skill1
                                if (Data.AllPassive.TryGetValue(heroUnit.passive_skills[index][0], out config)) {
                                    skillItem.Config = config;
                                    availablePassiveInfo.Add(skillItem);
                                }
                            }
                        }
                    }

                    // All three slots start hidden and are shown only when an entry is written to
                    // them.
                    for (int i = 0; i < 3; ++i) {
                        FGUIComp.GetChildInGroup(subGroup, "skill0" + (i + 1)).visible = false;
                    }
                    for (int i = 0; i < availablePassiveInfo.Count; ++i) {
                        var item = availablePassiveInfo[i];
                        // skill01 is found inside the hero description group; each star-1 entry
                        // overwrites its text, so the last one stays.
                        if (item.Star == 1) { //passive skill
                            var skill = FGUIComp.GetChildInGroup(subGroup, "skill01").asGroup;
                            skill.visible = true;
                            hDescription = FGUIComp.GetChildInGroup(skill, "skilldescription01").asTextField;

                            if (item.Config is config_passive) {
                                var configpassive = item.Config as config_passive;
                                hDescription.text = configpassive.des;
                            }else {
                                var configskill = item.Config as TinySkill.config_skill;
                                hDescription.text = configskill.describe;
                            }
                        }
                    }

                    for (int i = 0; i < availableSkillInfo.Count; ++i) {
                        var item = availableSkillInfo[i];
                        // Star 2 targets skill02 and any higher star targets skill03, both looked
                        // up on the root component; the shared step below then writes des for a
                        // config_passive or describe for a config_skill.
                        if (item.Star == 2) { //skill2
                            var skill = FGUIComp.GetChild("skill02").asGroup;
                            skill.visible = true;
                            hDescription = FGUIComp.GetChildInGroup(skill, "skilldescription02").asTextField;
                        }else { //skill3
                            var skill = FGUIComp.GetChild("skill03").asGroup;
                            skill.visible = true;
                            hDescription = FGUIComp.GetChildInGroup(skill, "skilldescription03").asTextField;
                        }

                        if (item.Config is config_passive) {
                            var configpassive = item.Config as config_passive;
                            hDescription.text = configpassive.des;
                        }
                        else {
                            var configskill = item.Config as TinySkill.config_skill;
                            hDescription.text = configskill.describe;
                        }
                    }
                }
            }
            icon = FGUIComp.GetChild("rewardbtm01").asLoader;
            // Both loaders append the quality number to a fixed path, so quality 2 gives
            // "Ui_Call_img_getnewbg02" and "Ui_Call_img_title_02".
            icon.url = $"ui://Call/Ui_Call_img_getnewbg0{cardData.quality}";

            icon = FGUIComp.GetChild("qualitybg01").asLoader;
            icon.url = $"ui://Call/Ui_Call_img_title_0{cardData.quality}";
        }

        FairyGUI.Transition transition = FGUIComp.GetTransition("get");
        // The hook fires when playback reaches the "finish" label, which unlocks closing.
        transition.SetHook("finish", this.OnTransitionComplete);
        transition.Play();
    }

    private void OnTransitionComplete(string label) {
        _isTransitionComplete = true;
        // Touch is turned back on for the whole UI root, not just this view.
        FairyGUI.GRoot.inst.touchable = true;
    }

    /// <summary>
    /// Fills a card face component with the level label, quality frame and name plate, the avatar,
    /// and for skill cards a skill background. It reads Data.Cards through the indexer, so id must
    /// be a key there.
    /// </summary>
    private void InitCard(FairyGUI.GComponent comp, int id) {
        var cgmodel = PresenterMgr.Instance.GetPresenter<CardGroupPresent>("cardgroup").GetModel<CardGroupModel>();
        var cardInGroup = cgmodel.GetCard(id);

        var cardType = GameUtil.GetSubType(id);

        var level = comp.GetChild("level").asTextField;
        var card = comp.GetChild("btm_card").asLoader;
        var skillLoader = comp.GetChild("skillbtm").asLoader;
        var icon = comp.GetChild("hero").asLoader;
        var quality = comp.GetChild("btm_name").asLoader;

        var cfg = Data.Cards[id];
        // A card the player lacks shows level 1, while a held card with a null level shows 0.
        int lv = cardInGroup == null ? 1 : cardInGroup.lv.GetValueOrDefault();
        level.SetVar("lv", lv.ToString()).FlushVars();
        card.url = "ui://Common/Ui_Common_icon_cardbtm_00" + cfg.quality;
        icon.url = cfg.avatar;
        quality.url = "ui://Common/Ui_Common_icon_cardinfo_00" + cfg.quality;
        
        // Status page 0 is the skill face, with its own quality background; page 1 is used for
        // every other sub type.
        if (cardType == DXSubType.Skill) {
            comp.GetController("status").selectedIndex = 0;
            skillLoader.url = "ui://Common/Ui_Common_icon_cardskillbtm_00" + cfg.quality;
        } else {
            comp.GetController("status").selectedIndex = 1;
        }
    }

    private void OnClose() {
        // Taps before the transition finishes are ignored.
        if (!_isTransitionComplete) {
            return;
        }

        this.Close();
    }
}

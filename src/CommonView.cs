/*
 * Fills a pop-up with details for the card whose id arrives in Param. The level comes from the
 * player's card in the card group model, or 1, then name and target text follow and the card type
 * selects a branch. Skill cards get a description formatted with attribute values; troop and hero
 * cards get HP, attack, defense and attack speed plus up to three skill slots. A hero's skills and
 * passive skills are first sorted into two lists by star, then written into slots "skill01" to
 * "skill03". The mask closes the view; the close button destroys it.
 */
using System.Collections.Generic;

public class CommonView : BaseView {
    private Presenter _present;
    // Array cache
    private FairyGUI.GLoader[,] _formations = new FairyGUI.GLoader[9,9];
    public CommonView(string name) : base(name) {
    }

    public override bool Init(string name, Presenter pre) {
        this._present = pre;
        InitOnce();
        return base.Init(name, pre);
    }

    private void InitOnce() {
        // Event hookups
        this.ViewOpenEvent += new BaseView.delViewOpenEvent(this.OnViewOpen);
        this.ViewCloseEvent += new BaseView.delViewCloseEvent(this.OnViewClose);
    }

    private void OnViewOpen(BaseView v) {
        Singleton<TGInterface>.Instance.ClickButton(UIButtonID.TeamInfo);
        this.Init();
    }

    private void OnViewClose(BaseView v) {
    }

    private void Init() {
        // The mask and close handlers are wired before the early returns below, so the pop-up can
        // be dismissed even when no card is shown.
        this.FGUIComp.GetChild("mask").onClick.Add(() => { this.Close(); });
        // Play transition
        this.FGUIComp.GetTransition("t0").Play();

        // Every detail field lives inside the tipsinfo component, so lookups below go through it.
        var tipsinfo = this.FGUIComp.GetChild("tipsinfo").asCom;
        // Button event hookup
        tipsinfo.GetChild("btn_close").asButton.onClick.Add(new FairyGUI.EventCallback0(this.OnClose));

        if (this.Param == null) {
            return;
        }

        // Param must be a boxed int; id 0 or an id missing from Data.Cards leaves the pop-up
        // without card details.
        int nHintID = (int)this.Param;
        if (nHintID == 0) {
            return;
        }

        config_card cardinfo = null;
        if (!Data.Cards.TryGetValue(nHintID, out cardinfo)) {
            return;
        }

        // Card type
        FairyGUI.Controller controller = tipsinfo.GetController("type");
        DXSubType subType = GameUtil.GetSubType(nHintID);
        // Controller page 1 is the skill layout and page 0 serves every other sub type.
        controller.selectedIndex = subType == DXSubType.Skill ? 1 : 0;

        // Serverside database extraction
        var cardData = PresenterMgr.Instance.GetPresenter<CardGroupPresent>("cardgroup").GetModel<CardGroupModel>().GetCard(nHintID);
        int lv = 1;
        // lv is nullable: a null level fails the comparison and keeps the default of 1, as does a
        // null card result.
        if (cardData != null && cardData.lv > 0) {
            lv = cardData.lv.Value;
        }

        // General setup
        tipsinfo.GetChild("lv").asTextField.SetVar("lv", lv.ToString()).FlushVars();
        tipsinfo.GetChild("name").asTextField.text = cardinfo.name;
        var target = tipsinfo.GetChild("target").asTextField;

        // Skill configuration
        if (subType == DXSubType.Skill) {
            var skill = tipsinfo.GetChild("skill").asGroup;

            // The skill unit is read at the level found above; its target_type_desc fills the
            // shared target field.
            var skillInfo = Data.GetSkillUnit(nHintID, lv);
            target.text = skillInfo.target_type_desc;

            var skilldescription = tipsinfo.GetChildInGroup(skill, "skilldescription").asTextField;

            if (skillInfo.attribute.Length == 0) {
                skilldescription.text = cardinfo.desc;
            } else {
                // The first value of each attribute row fills the matching placeholder: rows
                // [30,..] and [5,..] turn "{0} damage for {1}s" into "30 damage for 5s".
                object[] args = new object[skillInfo.attribute.Length];
                for (int i = 0; i < skillInfo.attribute.Length; i++) {
                    int attr = skillInfo.attribute[i][0];
                    args[i] = attr;
                }
                skilldescription.text = string.Format(cardinfo.desc, args);
            }
        }
        // Card configuration
        else if (subType == DXSubType.Troop || subType == DXSubType.Hero) {
            var hero = tipsinfo.GetChild("hero").asGroup;
            config_attribute attrTable = null;

            // The per-level unit data supplies the target text, the stats and both skill arrays
            // below.
            var heroinfo = Data.GetCardUnit(cardinfo.id, lv);
            target.text = heroinfo.target_type_desc;

            FairyGUI.GGroup grp = null;
            // Stat fields are filled only when the hero's attribute id is a key of
            // Data.Attributes; the values themselves come from AttributeUtils for the current
            // level.
            if (Data.Attributes.TryGetValue(heroinfo.attribute, out attrTable)) {
                int hp = AttributeUtils.GetAttributeValue(heroinfo, lv, AttributeType.Hp);
                grp = tipsinfo.GetChildInGroup(hero, "attribute01").asGroup;
                tipsinfo.GetChildInGroup(grp, "HPnum").asTextField.text = hp.ToString();

                // Attack
                int atk = AttributeUtils.GetAttributeValue(heroinfo, lv, AttributeType.Attack);
                grp = tipsinfo.GetChildInGroup(hero, "attribute02").asGroup;
                tipsinfo.GetChildInGroup(grp, "ATKnum").asTextField.text = atk.ToString();

                // Defense
                int def = AttributeUtils.GetAttributeValue(heroinfo, lv, AttributeType.Defense);
                grp = tipsinfo.GetChildInGroup(hero, "attribute03").asGroup;
                tipsinfo.GetChildInGroup(grp, "DEFnum").asTextField.text = def.ToString();

                // Speed
                int atkspeed = AttributeUtils.GetAttributeValue(heroinfo, lv, AttributeType.AttackSpeed);
                grp = tipsinfo.GetChildInGroup(hero, "attribute04").asGroup;
                // Attack speed is shown as text from GameUtil rather than as a number.
                tipsinfo.GetChildInGroup(grp, "ATKSPDnum").asTextField.text = GameUtil.GetAttackSpeedDesc(atkspeed);
            }

            var availableSkillInfo = new List<CardInfoView.SkillItem>();
            var availablePassiveInfo = new List<CardInfoView.SkillItem>();

            // Active skill activation data
            if (heroinfo.skills != null) {
                // Each skills row is [id, star]. Star above 1 goes to availableSkillInfo, star 1
                // to availablePassiveInfo; rows with lower stars or ids missing from the skill
                // table are dropped.
                for (int index = 0; index < heroinfo.skills.Length; index++) {
                    TinySkill.config_skill config = null;
                    var skillItem = new CardInfoView.SkillItem();
                    skillItem.Star = heroinfo.skills[index][1];
                    // Super / Unique skill
                    if (heroinfo.skills[index][1] > 1) {
                        if (TinySkill.SkillData.Skill.TryGetValue(heroinfo.skills[index][0], out config)) {
                            skillItem.Config = config;
                            availableSkillInfo.Add(skillItem);
                        }
                    }
                    // Skill 1
                    else if (heroinfo.skills[index][1] == 1) { 
                        if (TinySkill.SkillData.Skill.TryGetValue(heroinfo.skills[index][0], out config)) {
                            skillItem.Config = config;
                            availablePassiveInfo.Add(skillItem);
                        }
                    }
                }
            }

            // Passive skill activation data
            if (heroinfo.passive_skills != null) {
                // Passive rows use the same [id, star] layout and star split, looked up in
                // Data.AllPassive, so both lists can mix config_skill and config_passive entries.
                for (int index = 0; index < heroinfo.passive_skills.Length; index++) {
                    var skillItem = new CardInfoView.SkillItem();
                    skillItem.Star = heroinfo.passive_skills[index][1];
                    config_passive config = null;
                    // Super / Unique skill
                    if (heroinfo.passive_skills[index][1] > 1) {
                        if (Data.AllPassive.TryGetValue(heroinfo.passive_skills[index][0], out config)) {
                            skillItem.Config = config;
                            availableSkillInfo.Add(skillItem);
                        }
                    }
                    // Skill 1
                    else if (heroinfo.passive_skills[index][1] == 1) {
                        if (Data.AllPassive.TryGetValue(heroinfo.passive_skills[index][0], out config)) {
                            skillItem.Config = config;
                            availablePassiveInfo.Add(skillItem);
                        }
                    }
                }
            }

            for (int i = 0; i < 3; ++i) {
                // All three slots start hidden; only slots that receive an entry below are shown
                // again.
                tipsinfo.GetChild("skill0" + (i + 1)).visible = false;
            }
            // Passive skill
            for (int i = 0; i < availablePassiveInfo.Count; ++i) {
                // Every star-1 entry writes slot skill01, so with several entries the last one's
                // text remains.
                var item = availablePassiveInfo[i];
                if (item.Star == 1) {
                    var skill = tipsinfo.GetChild("skill01").asGroup;
                    skill.visible = true;
                    var skilldescription = tipsinfo.GetChildInGroup(skill, "skilldescription").asTextField;

                    // Config holds either type: config_passive text is in des and config_skill
                    // text is in describe.
                    if (item.Config is config_passive) {
                        var configpassive = item.Config as config_passive;
                        skilldescription.text = configpassive.des;
                    } else {
                        var configskill = item.Config as TinySkill.config_skill;
                        skilldescription.text = configskill.describe;
                    }
                }
            }

            // Active skill
            for (int i = 0; i < availableSkillInfo.Count; ++i) {
                var item = availableSkillInfo[i];
                // Star 2 fills skill02 and any higher star fills skill03; a later entry for the
                // same slot overwrites the earlier text.
                if (item.Star == 2) {
                    var skill = tipsinfo.GetChild("skill02").asGroup;
                    skill.visible = true;
                    var skilldescription = tipsinfo.GetChildInGroup(skill, "skilldescription").asTextField;

                    if (item.Config is config_passive) {
                        var configpassive = item.Config as config_passive;
                        skilldescription.text = configpassive.des;
                    }else {
                        var configskill = item.Config as TinySkill.config_skill;
                        skilldescription.text = configskill.describe;
                    }
                }else {
                    var skill = tipsinfo.GetChild("skill03").asGroup;
                    skill.visible = true;
                    var skilldescription = tipsinfo.GetChildInGroup(skill, "skilldescription").asTextField;

                    if (item.Config is config_passive) {
                        var configpassive = item.Config as config_passive;
                        skilldescription.text = configpassive.des;
                    } else {
                        var configskill = item.Config as TinySkill.config_skill;
                        skilldescription.text = configskill.describe;
                    }
                }
            }
        }
    }

    // Close button event
    private void OnClose() {
        // Unlike the mask, which calls Close, the close button destroys the view.
        this.Destroy();
    }
}

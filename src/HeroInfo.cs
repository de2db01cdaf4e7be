/*
 * Fills a hero tooltip. The constructor stores the name, level and target-type fields and three
 * skill slots from the "tipsbox_hero" group. RefreshHeroData writes a card's data into them. For
 * cards that are not skills, it gathers the active and passive skills from the unit config for the
 * given level, orders them by unlock level and shows at most three.
 */
using TinySkill;
using FairyGUI;
using System.Collections.Generic;

public class HeroInfo
{
    GGroup tipsBox;
    GGroup skillsGroup;
    GTextField heroName;
    GTextField heroLv;
	GTextField targetType;

    /// <summary>
    /// Index i of skillGroup and index i of skillDesc refer to the same slot; the constructor fills
    /// them from skill01 to skill03 in that order.
    /// </summary>
    GGroup[] skillGroup; //最多三个技能

    GTextField[] skillDesc;
    GGroup skill1;
    GGroup skill2;
    GGroup skill3;
    GTextField skillDesc1;
    GTextField skillDesc2;
    GTextField skillDesc3;

    public HeroInfo(GComponent heroInfo)
    {
        tipsBox = heroInfo.GetChild("tipsbox_hero").asGroup;
        skillsGroup = heroInfo.GetChildInGroup(tipsBox, "skills").asGroup;
        heroName = heroInfo.GetChildInGroup(tipsBox, "heroname").asTextField;
        heroLv = heroInfo.GetChildInGroup(tipsBox, "lv").asTextField;
        targetType = heroInfo.GetChildInGroup(tipsBox, "target").asTextField;

        skillGroup = new GGroup[3];
        skillDesc = new GTextField[3];
        skill1 = heroInfo.GetChildInGroup(skillsGroup, "skill01").asGroup;
        skill2 = heroInfo.GetChildInGroup(skillsGroup, "skill02").asGroup;
        skill3 = heroInfo.GetChildInGroup(skillsGroup, "skill03").asGroup;
        skillGroup[0] = skill1;
        skillGroup[1] = skill2;
        skillGroup[2] = skill3;

        skillDesc1 = heroInfo.GetChildInGroup(skill1, "skilldescription").asTextField;
        skillDesc[0] = skillDesc1;
        skillDesc2 = heroInfo.GetChildInGroup(skill2, "skilldescription").asTextField;
        skillDesc[1] = skillDesc2;
        skillDesc3 = heroInfo.GetChildInGroup(skill3, "skilldescription").asTextField;
        skillDesc[2] = skillDesc3;
    }

    public void RefreshHeroData(config_card _Card, int lv, int step)
    {
        heroName.text = _Card.name;
        // Skill-type cards only get their name updated. The level, target and skill slots keep
        // whatever they showed before.
        if (GameUtil.GetSubType(_Card.id) != DXSubType.Skill) //角色
        {
            config_card_unit _card = Data.GetCardUnit(_Card.id, lv);
            targetType.text = _card.target_type_desc;

            heroLv.text = lv + "级";
            List<HeroSkillInfo> skillInfoList = new List<HeroSkillInfo>();
            //根据技能条件解锁技能(技能描述，技能的Id)
            if (_card.skills != null && _card.skills.GetLength(0) > 0)
            {
                for (int i = 0; i < _card.skills.GetLength(0); i++)
                {
                    // Each skills row is read as [skillId, level]: column 1 becomes star_lv and
                    // column 0 the skill id. Passive rows are read the same way.
                    HeroSkillInfo temp = new HeroSkillInfo(_card.skills[i][1], _card.skills[i][0], false);
                    skillInfoList.Add(temp);
                }
            }

            if (_card.passive_skills != null && _card.passive_skills.GetLength(0) > 0)
            {
                for (int i = 0; i < _card.passive_skills.GetLength(0); i++)
                {
                    HeroSkillInfo temp = new HeroSkillInfo(_card.passive_skills[i][1], _card.passive_skills[i][0], true);
                    skillInfoList.Add(temp);
                }
            }

            //根据等级进阶排序优先排序
            skillInfoList.Sort((HeroSkillInfo a, HeroSkillInfo b) => { return a.star_lv - b.star_lv; });
            //刷新技能界面
            for (int i = 0; i < skillGroup.Length; i++)
            {
                // Only the first three sorted skills fit. Slots at or past the list's count are
                // hidden.
                if (i < skillInfoList.Count) //显示已解锁技能
                {
                    skillGroup[i].visible = true;
                    if (!skillInfoList[i].isPassive)
                    {
                        config_skill _skill = SkillData.GetSkill(skillInfoList[i].skillId);
                        skillDesc[i].text = _skill.describe;
                    }
                    else
                    {
                        // Passive descriptions come from Data.AllPassive by skill id; active ones
                        // come from SkillData.GetSkill.
                        config_passive _skill = Data.AllPassive[skillInfoList[i].skillId];
                        skillDesc[i].text = _skill.des;
                    }
                }
                else
                {
                    skillGroup[i].visible = false;
                }
            }
        }
    }

    /// <summary>
    /// Holds one skill row for sorting and lookup: its level, its skill id and whether it is
    /// passive.
    /// </summary>
    public class HeroSkillInfo
    {
        public int star_lv;
        public int skillId;
        public bool isPassive;
        public HeroSkillInfo(int lv, int sid, bool isPassive)
        {
            this.star_lv = lv;
            this.skillId = sid;
            this.isPassive = isPassive;
        }
    }
}

/*
 * Fills a skill tooltip from config data. The constructor caches the text fields inside the
 * tipsbox_skill group. RefreshSkillData looks up the card's skill row for a given step, formats
 * its description and writes the name, target text and level.
 */
using UnityEngine;
using FairyGUI;
public class SkillInfo
{
    private GGroup tipsBox;
    private GTextField skillName;
    private GTextField skillLv;
    private GTextField targetType;
    private GLoader job;
    private GTextField skillDesc;
    public SkillInfo(GComponent skillInfo)
    {
        tipsBox = skillInfo.GetChild("tipsbox_skill").asGroup;
        skillName = skillInfo.GetChildInGroup(tipsBox, "heroname").asTextField;
        skillLv = skillInfo.GetChildInGroup(tipsBox, "lv").asTextField;
        targetType = skillInfo.GetChildInGroup(tipsBox, "target").asTextField;
        skillDesc = skillInfo.GetChildInGroup(tipsBox, "skilldescription2").asTextField;
    }

    /// <summary>
    /// Fills the card description's placeholders with the first value of each attribute row; for
    /// example, rows [[30,..],[5,..]] and desc "hits {0} for {1}s" give "hits 30 for 5s". With no
    /// rows the desc is shown as is and never passes through string.Format.
    /// </summary>
    public void RefreshSkillData(config_card _Card, int lv,int step)
    {
        config_card_skill skillCfg = Data.GetSkillUnit(_Card.id, step);
        TinySkill.SkillBase passiveSkill = TinySkill.SkillData.GetSkill(skillCfg.skillId);

        if (skillCfg.attribute.Length == 0)
        {
            skillDesc.text = _Card.desc;
        }
        else
        {
            object[] myArray = new object[skillCfg.attribute.Length];
            for(int i = 0; i < skillCfg.attribute.Length; i++)
            {
                myArray[i] = ((int)skillCfg.attribute[i][0]);
            }
            skillDesc.text = string.Format(_Card.desc, myArray);
        }
        
        skillName.text = skillCfg.name;
        targetType.text = skillCfg.target_type_desc;
        // Writes the level number followed by the level suffix character.
        skillLv.text = lv + "级";
    }
}

/*
 * Serializable unit row with level, queue, attacks, AI id, costs, area, targets and UI offsets. As
 * in the skill row, the jagged skills, passive_skills and level_cost_other arrays are stored as
 * flat private lists. GameUtil converts them in the two serialization callbacks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class config_card_unit : ISerializationCallbackReceiver
{
    public int id;
    public string name;
    public int level;
    public int[] queue;
    public int normal_att;
    public int[][] skills;
    public int[][] passive_skills;
    public int ai_id;
    public int level_cost_frag;
    public int[][] level_cost_other;
    [SerializeField]
    private List<int> _skills;
    [SerializeField]
    private List<int> _passive_skills;
    [SerializeField]
    private List<int> _level_cost_other;
    /// <summary>
    /// A single int here, unlike the attribute array of config_card_skill.
    /// </summary>
    public int attribute;
    public int die_sound;
    public int att_area;
    public int[] att_target;
    public string target_type_desc;
    public float[] headbar_offset;//头顶血条的偏移量
    public float[] menu_offset;//点击卡牌菜单的偏移量
    public int reback_cost;
    public void OnAfterDeserialize()
    {
        skills = GameUtil.list2Arr(ref _skills);
        passive_skills = GameUtil.list2Arr(ref _passive_skills);
        level_cost_other = GameUtil.list2Arr(ref _level_cost_other);
    }

    public void OnBeforeSerialize()
    {
        _skills = GameUtil.arr2List(skills);
        _passive_skills = GameUtil.arr2List(passive_skills);
        _level_cost_other = GameUtil.arr2List(level_cost_other);
    }

}

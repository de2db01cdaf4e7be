/*
 * Serializable skill row for a card. Unity's serializer does not handle jagged arrays, so
 * attribute and level_cost_other travel as flat private int lists. OnBeforeSerialize flattens them
 * with GameUtil.arr2List, and OnAfterDeserialize rebuilds them with GameUtil.list2Arr.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class config_card_skill : ISerializationCallbackReceiver
{
    public int id;
    public string name;
    public int level;
    public int att_area;
    public int skillId;
    public int level_cost_frag;
    public int[][] level_cost_other;
    public int[][] attribute;

    [SerializeField]
    private List<int> _attribute;
    [SerializeField]
    private List<int> _level_cost_other;

    public string target_type_desc;

    public void OnAfterDeserialize()
    {
        attribute = GameUtil.list2Arr(ref _attribute);
        level_cost_other = GameUtil.list2Arr(ref _level_cost_other);
    }

    public void OnBeforeSerialize()
    {
        _attribute = GameUtil.arr2List(attribute);
        _level_cost_other = GameUtil.arr2List(level_cost_other);
    }

}

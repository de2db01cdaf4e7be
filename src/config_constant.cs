/*
 * Serializable table of global tuning values for cards, idle rewards, vigor, guides and combat.
 * The jagged idle_init_fix_rewards and attack_speed_range are kept as flat lists, one public and
 * one private with SerializeField. Utils converts them in the serialization callbacks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class config_constant : ISerializationCallbackReceiver
{
    public int max_buff;
    public float nextCardRefreshTime = 0.1f;      //下一轮 出牌的刷新时间
    public int idle_auto_open_time;
    public int[] troopIds;
    public int[] attackRanges;
    public int[] cache_pause_time;
    public float cost_add_cd;
    public int[] challenge_hp;
    public int cost_add_num;
    public int idle_output_freq;
    public int[][] idle_init_fix_rewards;
    public string[] fail_strength_tip;
    public int idle_max_time;
    public string gacha_cost;
    public int gacha_luck;
    /// <summary>
    /// Public, so it is serialized without an attribute; it carries idle_init_fix_rewards in flat
    /// form.
    /// </summary>
    public List<int> idle_init_fix_rewards_list;
    public int vigor_init;
    public int vigor_max;
    public int vigor_recover_interval;
    public int vigor_recover_num;
    public int[] guide_level;
    public int open_rising_star_level;
    public int[] init_guide_cards;
    public int[][] attack_speed_range;
    public int[] idle_time_show;
    public int idle_show_guide_group_id;
    public int hp_recover_interval;
    [SerializeField]
    private List<int> _attack_speed_range;
    public void OnAfterDeserialize()
    {
        this.idle_init_fix_rewards = Utils.list2Arr(ref this.idle_init_fix_rewards_list);
        this.attack_speed_range = Utils.list2Arr(ref this._attack_speed_range);
    }

    public void OnBeforeSerialize()
    {
        this.idle_init_fix_rewards_list = Utils.arr2List(this.idle_init_fix_rewards);
        this._attack_speed_range = Utils.arr2List(this.attack_speed_range);
    }
}

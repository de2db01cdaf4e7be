/*
 * Serializable enemy definition read from config data: identity and display assets, combat stats,
 * skill ids, and drop and death settings, one row per enemy id.
 */
using System;

/// <summary>
/// Enemy row. dead_drop_time is [drop, destroy] seconds; headbar_offset is [x, y].
/// </summary>
[Serializable]
public class config_enemy
{
    public int id;
    public int type;
    public int c_type;
    public int is_boss;
    public string enemy_name;
    public string desc;
    public string icon;
    public string head_icon;
    public string name_url;
    public string model;
    public string prefab;
    public int attr_id;
    public int ai_node;
    public int attack_range;
    /// <summary>
    /// A single skill id; self_skill_ids and passive_skill_ids below each hold a list of ids.
    /// </summary>
    public int normal_skill_id;
    public int[] self_skill_ids;
    public int[] passive_skill_ids;
    public int move_speed;
    public float across_speed;
    public float m_res;
    public int miss_bit;
    public int block_type;
    public int damage;
    public int drop;
    public int score;
    public int unusual;
    public int die_sound;
    public float[] dead_drop_time;
    public float[] headbar_offset;
}

using System;

/// <summary>
/// Level row; stages lists config_stage ids, rewards and idle_fix_rewards are [item id, count]
/// pairs.
/// </summary>
[Serializable]
public class config_level
{
    public int id;
    public string name;
    public int type;
    public int nextid;
    public int scene_id;
    public int[] stages;
    public int hp;
    public int initial_coin;
    public int max_coin;
    public int cost;
    public int[] spec_deck;
    public int[] trigger_id;
    public int[] trigger_guide;
    public int[] main_id;
    public int[] main_id_lv;
    public int[][] rewards;
    public int[][] idle_fix_rewards;
    public float challenge_score_coeffcient;
    public string tip;
    public string view;
}

using System;

/// <summary>
/// Wave row; enemy_group, enemy_id and spawn_time are read by the same index.
/// </summary>
[Serializable]
public class config_wave
{
    public int id;
    public float time;
    public int[] enemy_group;
    public int[] enemy_id;
    public int[] spawn_time;
}

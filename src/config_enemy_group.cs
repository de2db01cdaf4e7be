using System;

/// <summary>
/// Spawn group row. spawn_offset and spawn_time give each enemy's lane offset and time (-1 for
/// random); the random_ fields are inclusive [min, max] ranges; spawn_pos holds [x, y] areas.
/// </summary>
[Serializable]
public class config_enemy_group
{
    public int id;
    public int time;
    public int enemy_count;
    public int[][] spawn_pos;
    public int[] spawn_offset;
    public int[] spawn_time;
    public int[] random_spawn_offset;
    public int[] random_spawn_time;
}

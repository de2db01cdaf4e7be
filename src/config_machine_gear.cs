using System;

/// <summary>
/// Machine row; function names a MachineFunction type, extra_pos holds [x, y] tile offsets.
/// </summary>
[Serializable]
public class config_machine_gear
{
    public int id;
    public string model;
    public int hp;
    public int can_attacked;
    public int block_type;
    public int[][] extra_pos;
    public string function;
    public string[] fparams;
}

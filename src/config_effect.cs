/*
 * Serializable effect row: id, asset path, attach point name and time.
 */
using System;

[Serializable]
public class config_effect
{
    public int id;
    public string eff_path;
    public string eff_point;
    public float eff_time;
}

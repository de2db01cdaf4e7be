using System;

/// <summary>
/// Scene row; res is the level prefab, data the scene data asset and formation one asset per
/// enemy stage.
/// </summary>
[Serializable]
public class config_scene
{
    public int id;
    public string res;
    public string data;
    public string[] formation;
}

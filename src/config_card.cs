/*
 * Serializable card row holding names, art paths, quality, cost arrays and weights; its
 * serialization callbacks do nothing.
 */
using System;
using UnityEngine;

[Serializable]
public class config_card : ISerializationCallbackReceiver {
    public int id;
    /// <summary>
    /// NonSerialized, so the serializer neither reads nor writes weight; it exists only at runtime.
    /// </summary>
    [NonSerialized]
    public int weight;
    public string name;
    public string desc;
    public int race;
    public string model;
    public string lie;
    public string avatar;
    public string little_avatar;
    public int quality;
    public int[] battle_cost;
    public int add_weight;
    public int[] battle_cost_back;
    public int init_weight;

    public void OnAfterDeserialize()
    {

    }

    public void OnBeforeSerialize()
    {

    }
}

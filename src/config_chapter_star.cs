/*
 * Serializable star-reward row whose jagged rewards array is mirrored by the public rewards_list
 * through the Utils helpers. ChapterStar is a plain pair of id and index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class config_chapter_star : ISerializationCallbackReceiver
{
		public int id;
		public int index;
		public int star;
		public int[][] rewards;
		public List<int> rewards_list; 

    public void OnBeforeSerialize()
    {
        this.rewards_list = Utils.arr2List(this.rewards);
    }
    public void OnAfterDeserialize()
    {
        this.rewards = Utils.list2Arr(ref this.rewards_list);
    }

}

public struct ChapterStar
{
    public int id;
    public int index;

    public ChapterStar(int _id , int _index)
    {
        id = _id;
        index = _index;
    }

}

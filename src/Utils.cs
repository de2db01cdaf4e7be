/*
 * Static helpers for three jobs: a screen-size scale factor, weighted random index selection, and
 * conversion of jagged string or int arrays to and from one flat list. In the flat list, each
 * row's length comes before its items. The layout that arr2List writes is exactly what list2Arr
 * reads, so the two are used as a pair.
 */
using System.Collections.Generic;
using UnityEngine;

public class Utils
{
    /// <summary>
    /// Stays 1 until CalcScreenFactor runs, and it is not recomputed when the screen size changes.
    /// </summary>
    public static float ScreenFactor = 1f;

    public static void CalcScreenFactor()
    {
        int screenWidth = Screen.width;
        int screenHeight = Screen.height;
        // Divides the screen diagonal in pixels by 1468.6. Example: 1920x1080 gives sqrt(4852800)
        // ≈ 2202.9, so the factor is about 1.5.
        ScreenFactor = Mathf.Sqrt(screenHeight * screenHeight + screenWidth * screenWidth) / 1468.6f;
    }

    public static int ScreenWidth => Screen.width;

    /// <summary>
    /// Output layout is the row count, then each row's length followed by its items. Example:
    /// {{a,b},{c}} becomes [2, 2, a, b, 1, c]. Null or empty input returns null, and every row must
    /// be non-null.
    /// </summary>
    public static List<string> arr2List(string[][] value)
    {
        List<string> result = null;
        if (value != null && value.Length > 0)
        {
            result = new List<string>();
            result.Add($"{value.Length}");
            for (int i = 0; i < value.Length; i++)
            {
                result.Add($"{value[i].Length}");
                for (int j = 0; j < value[i].Length; j++)
                {
                    result.Add(value[i][j]);
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Rebuilds rows from that layout: k counts rows while i walks the flat list. The caller's list
    /// is set to null through ref, even when null is returned.
    /// </summary>
    public static string[][] list2Arr(ref List<string> value)
    {
        string[][] result = null;
        if (value != null && value.Count > 0)
        {
            result = new string[int.Parse(value[0])][];
            int k = 0;
            int lis1;
            string[] row;
            for (int i = 1; i < value.Count; k++)
            {
                lis1 = int.Parse(value[i]);
                row = new string[lis1];
                result[k] = row;
                i++;
                for (int j = 0; j < lis1; j++)
                {
                    row[j] = value[i];
                    i++;
                }
            }
        }

        value = null;
        return result;
    }

    //从2维数组转1维数组
    public static List<int> arr2List(int[][] value)
    {
        List<int> result = null;
        if (value != null && value.Length > 0)
        {
            result = new List<int>();
            result.Add(value.Length);
            for (int i = 0; i < value.Length; i++)
            {
                result.Add(value[i].Length);
                for (int j = 0; j < value[i].Length; j++)
                {
                    result.Add(value[i][j]);
                }
            }
        }

        return result;
    }

    //从1维数组转2维数组
    public static int[][] list2Arr(ref List<int> value)
    {
        int[][] result = null;
        if (value != null && value.Count > 0)
        {
            result = new int[value[0]][];
            int k = 0;
            int lis1;
            int[] row;
            for (int i = 1; i < value.Count; k++)
            {
                lis1 = value[i];
                row = new int[lis1];
                result[k] = row;
                i++;
                for (int j = 0; j < lis1; j++)
                {
                    row[j] = value[i];
                    i++;
                }
            }
        }

        value = null;
        return result;
    }

    public static int RandomWeightIndex(int[] weights)
    {
        int weightAll = 0;
        System.Array.ForEach(weights, (int v) => { weightAll += v; });
        return RandomWeightIndex(weights, weightAll);
    }

    public static int RandomWeightIndex(int[] weights, int weightAll)
    {
        // Integer Random.Range excludes its upper bound, so rand falls in [0, weightAll). With
        // weights {1, 3}, rand 0 picks index 0 and rand 1 to 3 pick index 1. If no running sum
        // exceeds rand, for example when all weights are zero, index 0 is returned.
        int rand = UnityEngine.Random.Range(0, weightAll);
        int weightCur = 0;
        for (int i = 0; i < weights.Length; i++)
        {
            weightCur += weights[i];
            if (rand < weightCur)
            {
                return i;
            }
        }

        return 0;
    }
}

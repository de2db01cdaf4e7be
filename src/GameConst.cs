/*
 * Shared static game settings: the formation grid offsets, the target frame rate, landscape and
 * portrait design sizes, a resource base URL and integer codes for target kinds.
 */
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;

public class GameConst
{
    /// <summary>
    /// Nine offsets of a 3x3 grid around (0,0), listed row by row with x running from -1 to 1
    /// inside each row, so index 4 is the centre cell.
    /// </summary>
    public static List<Vector2Int> FormationPos =new List<Vector2Int>(){
            new Vector2Int(-1,-1),
            new Vector2Int(0 ,-1),
            new Vector2Int(1 ,-1),
            new Vector2Int(-1,0 ),
            new Vector2Int(0 ,0 ),
            new Vector2Int(1 , 0),
            new Vector2Int(-1,1 ),
            new Vector2Int(0 ,1 ),
            new Vector2Int(1 ,1 ),
        };

    public static int TargetFrameRate = 30;
    public static Vector2 DesignResolution1 = new Vector2(1280,720);
    public static Vector2 DesignResolution2 = new Vector2(720, 1280);
    public static string ResUrl = "http://203.0.113.10/res/";

    /// <summary>
    /// The codes 0 to 7 are all distinct, and 0 means no target.
    /// </summary>
    public static int TargetNone = 0;
    public static int TargetRubik = 1;
    public static int TargetNormalCube = 2;
    public static int TargetAbnormalCube = 3;
    public static int TargetSelfTower = 4;
    public static int TargetEnemyTower = 5;
    public static int TargetSelfPlayer = 6;
    public static int TargetEnemyPlayer = 7;
}

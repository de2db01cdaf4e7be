/*
 * Holds one grid cell's data: editable flags, starting-troop fields, extra objects to place on the
 * cell, and a world center that MapData fills in during Init.
 */
using UnityEngine;

public class MapTile
{
    public int index;

    public Vector2Int hvIndex;

    public TileObjItem[] objs;

    [SerializeField]
    private bool walkable = true;

    public bool IsWalkable
    {
        get { return walkable; }
        set { walkable = value; }
    }

    [SerializeField]
    private bool isEnemySpawnPoint;

    [SerializeField]
    private bool isEndPoint;

    [SerializeField]
    private bool isCanUse;

    public bool IsEnemySpawnPoint => isEnemySpawnPoint;

    public bool IsEndPoint => isEndPoint;

    public bool IsCanUse => isCanUse;

    [HideInInspector]
    public Vector3 position;

    private Vector3 _centerPos;
    public Vector3 CenterPos
    {
        get
        {
            return _centerPos;
        }
        set
        {
            _centerPos = value;
        }
    }


    public int troopId;

    public int troopStep;

    public int troopLv;

    public int troopQueue;

    /// <summary>
    /// Deep-copies the extra objects, each through TileObjItem.Clone, and the four flags. index,
    /// hvIndex, position, CenterPos and the troop fields are left as they were.
    /// </summary>
    public void Clone(MapTile obj)
    {
        if (obj.objs != null)
        {
            objs = new TileObjItem[obj.objs.Length];
            for (var i = 0; i < obj.objs.Length; i++)
            {
                objs[i] = new TileObjItem();
                objs[i].Clone(obj.objs[i]);
            }
        }
        else
        {
            objs = null;
        }

        walkable = obj.walkable;
        isEnemySpawnPoint = obj.isEnemySpawnPoint;
        isEndPoint = obj.isEndPoint;
        isCanUse = obj.isCanUse;
    }
}

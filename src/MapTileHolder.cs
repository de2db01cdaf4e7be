/*
 * Represents one grid cell in the scene. It tracks the hero id placed on the cell, an availability
 * flag exposed as TowerAvailable, optional decoration and region-block objects, and an
 * attack-range renderer. Three paths write availability: the Id setter, SetIndex and SetMachine,
 * and the latest write wins. CurFormation must be set before SetIndex, since TileY reads its
 * dimensions.
 */
using UnityEngine;

public class MapTileHolder : MonoBehaviour
{
    public int Id
    {
        get { return _id; }
        set
        {
            _id = value;
            if (_id == 0)
            {
                available = true;
            }
            else
            {
                available = false;
            }
        }
    }

    private int _id; //状态
    private int _machine; //专属机器
    private GameObject regionBlock; //地形
    private GameObject extraObj; //额外的物体
    public MeshRenderer attackrange;

    [HideInInspector]
    public int index;

    private Formation CurFormation
    {
        set;
        get;
    }

    public MapData mapData;

    public BattlePlayer player;
    private bool available = true;
    private void Start()
    {
        // The range indicator stays hidden until ShowRange enables it.
        attackrange.enabled = false;
    }

    public void Release()
    {
        RemoveRegionBlock();
        if (extraObj != null)
        {
            Destroy(extraObj);
            extraObj = null;
        }

        attackrange = null;
        CurFormation = null;
        mapData = null;
        player = null;
    }

    public void SetCurFormation(Formation formation)
    {
        CurFormation = formation;
    }

    public void SetMapData(MapData mapData)
    {
        this.mapData = mapData;
    }

    public void SetBattlePlayer(BattlePlayer player)
    {
        this.player = player;
    }

    public void SetExtraObj(string name, Vector3 pos, Vector3 ot, Vector3 scale)
    {
        // Loads by name and parents the result under this holder with local position, Euler
        // rotation and scale. Only then does it destroy any previous extra object, so one stays at
        // a time.
        ResMgr.Instance.LoadGameObject(name, obj =>
        {
            obj.transform.SetParent(this.transform);
            obj.transform.localPosition = pos;
            obj.transform.localRotation = Quaternion.Euler(ot);
            obj.transform.localScale = scale;
            if (extraObj != null)
            {
                Destroy(extraObj);
            }
            extraObj = obj;
        }, null);
    }

    public bool TowerAvailable
    {
        get
        {
            return available;
        }
    }

    public void ShowRange(bool enable = true)
    {
        attackrange.enabled = enable;
    }

    public int DimensionY
    {
        get
        {
            return CurFormation.Dimension.y;
        }
    }

    public int DimensionX
    {
        get
        {
            return CurFormation.Dimension.x;
        }
    }

    public int TileX
    {
        get
        {
            return index / CurFormation.Dimension.y;
        }
    }

    public int TileY
    {
        get
        {
            return index % CurFormation.Dimension.y;
        }
    }

    public void SetIndex(int _index)
    {
        index = _index;
        // Rows 0 and 1 start unavailable, though a later Id of zero or SetMachine can still change
        // that.
        if (TileY <= 1)
        {
            available = false;
        }
    }

    public void ShowRegionBlock(int blockId, Vector3 pos, Vector3Int dir)
    {
        // Does nothing while a region block exists; pos is applied as a local position, while dir
        // sets the world rotation.
        if (regionBlock == null)
        {
            ResMgr.Instance.LoadGameObject($"Base_{blockId}_pb", obj =>
            {
                obj.transform.localPosition = pos;
                obj.transform.rotation = Quaternion.Euler(dir);
                regionBlock = obj;
            }, transform);
        }
    }

    public void RemoveRegionBlock()
    {
        if (regionBlock != null)
        {
            Destroy(regionBlock);
            regionBlock = null;
        }
    }

    public void SetMachine(int id, bool block = true)
    {
        _machine = id;
        // block true, the default here, makes the holder unavailable; false makes it available.
        available = !block;
    }
}

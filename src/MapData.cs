/*
 * Lays a Formation's cell grid out in world space, wraps it in a PathCore for path finding and,
 * during a fight, loads one TileHolder object per cell, then spawns each cell's starting troop and
 * extra objects. Cells are addressed either as (x, y) or as the flat index x * DimensionY + y, and
 * most methods convert between the two. x grows along world +x, while y grows along world -z.
 * SetFormationData must run before Init or any lookup, because nearly every member reads the
 * formation. Holders arrive asynchronously, so holder-based calls depend on IsInitFinish being
 * true; Release empties the holders again.
 */
using System.Collections.Generic;
using Fighting.PathFind;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;

public class MapData : ObjectBase
{
    public int ID;
    public const float TileSize = 1f;
    public PathCore pathFinding;
    /// <summary>
    /// Filled by InitMapTile's load callbacks. Entry i is the holder for flat index i, because each
    /// callback takes its cell from a completion counter rather than from the loop that requested
    /// it.
    /// </summary>
    public List<MapTileHolder> holders = new List<MapTileHolder>();

    private Formation _formation;
    public Formation formation => _formation;
    public bool IsInitFinish => _initFinish;
    private bool _initFinish;

    public int DimensionX => _formation.Dimension.x;

    public int DimensionY => _formation.Dimension.y;

    /// <summary>
    /// World z of the grid's far edge, half a tile past the centers of the last row; set in
    /// InitMapData.
    /// </summary>
    public float DeadLine;

    public void SetFormationData(Formation data)
    {
        _formation = data;
    }

    /// <summary>
    /// Path finding is built first. InitMapData must then run before InitMapTile, because holders
    /// are placed at the CenterPos values it computes.
    /// </summary>
    public void Init()
    {
        InitPathFinding();
        InitMapData();
        // The tile holders belong to a fight (MapFight's level object and local player); a map
        // that is not a MapFight, such as the skill editor's, has none.
        if (MapFight.Instance != null)
            InitMapTile();
    }

    /// <summary>
    /// After this the formation is gone, so dimension properties and cell lookups fail until
    /// SetFormationData and Init run again.
    /// </summary>
    public void Release()
    {
        _formation = null;
        if (pathFinding != null)
        {
            pathFinding.Destroy();
            pathFinding = null;
        }

        for (var i = 0; i < holders.Count; i++)
        {
            holders[i].Release();
        }

        holders.Clear();
    }

    public void Start()
    {
    }

    private void InitMapData()
    {
        // Centers the grid on CenterPosition, shifting an even dimension by half a tile. With
        // Dimension.x 4 and center x 0, x = 0 gives xIndex -2 and xPos -1.5, and x = 3 gives 1.5.
        // With Dimension.x 3, x = 0 gives -1 and x = 2 gives 1.
        for (int x = 0; x < _formation.Dimension.x; x++)
        {
            for (int y = 0; y < _formation.Dimension.y; y++)
            {
                MapTile mapTile = _formation.Cells[x, y];
                float xPos = 0f;
                float zPos = 0f;
                int xIndex = x - _formation.Dimension.x / 2;
                xPos = _formation.CenterPosition.x + xIndex * TileSize +
                       (_formation.Dimension.x % 2 == 0 ? TileSize * 0.5f : 0);
                int yIndex = y - _formation.Dimension.y / 2;
                // Row y moves toward -z: with Dimension.y 4 and center z 0, y = 0 lands at z 1.5
                // and y = 3 at z -1.5.
                zPos = _formation.CenterPosition.z - yIndex * TileSize -
                       (_formation.Dimension.y % 2 == 0 ? TileSize * 0.5f : 0);


                mapTile.CenterPos = new Vector3(xPos, 0, zPos);
            }
        }

        // deadY is the yIndex of the last row. With Dimension.y 4 and center z 0 it is 1, which
        // gives -1.5 for that row's center and -2 once the extra half tile reaches its outer edge.
        int deadY = _formation.Dimension.y - 1 - _formation.Dimension.y / 2;
        DeadLine = _formation.CenterPosition.z - deadY * TileSize -
                   (_formation.Dimension.y % 2 == 0 ? TileSize * 0.5f : 0) - TileSize * 0.5f;
    }

    public int ActorShowLine()
    {
        return formation.ShowLine;
    }

    private void InitMapTile()
    {
        List<GameObject> objs = new List<GameObject>();
        int index = 0;
        for (int x = 0; x < _formation.Dimension.x; x++)
        {
            for (int y = 0; y < _formation.Dimension.y; y++)
            {
                // One load is requested per cell, but the callback ignores x and y. The shared
                // index assigns cells in completion order, so the n-th finished load becomes cell
                // n, whichever request it answered.
                ResMgr.Instance.LoadGameObject("TileHolder", obj =>
                {
                    objs.Add(obj);
                    int curX = index / _formation.Dimension.y;
                    int curY = index % _formation.Dimension.y;
                    MapTile mapTile = _formation.Cells[curX, curY];

                    obj.name = $"{MapFight.Instance.localPlayer.id}_tileholder{curX}x{curY}";
                    // Holders sit 0.05 above the y = 0 plane used by tile centers.
                    obj.transform.position = new Vector3(mapTile.CenterPos.x, 0.05f, mapTile.CenterPos.z);
                    MapTileHolder mtl = obj.GetComponent<MapTileHolder>();
                    mtl.SetCurFormation(_formation);

                    mtl.SetIndex(curX * _formation.Dimension.y + curY);
                    mtl.SetMapData(this);

                    holders.Add(mtl);
                    index++;
                    // Only the final callback runs SetTileInfo and raises IsInitFinish; if any
                    // load never calls back, initialization never reports finished.
                    if (objs.Count == _formation.Dimension.x * _formation.Dimension.y)
                    {
                        SetTileInfo();
                        _initFinish = true;
                    }
                }, MapFight.Instance.mapData.transform);
            }
        }
    }

    /// <summary>
    /// Runs once all holders exist, since extra objects are attached through GetHolder, which uses
    /// mapTile.index as the flat holder index.
    /// </summary>
    private void SetTileInfo()
    {
        // 初始化 格子中的格式数据
        for (int x = 0; x < _formation.Dimension.x; x++)
        {
            for (int y = 0; y < _formation.Dimension.y; y++)
            {
                MapTile mapTile = _formation.Cells[x, y];
                if (mapTile.troopId > 0)
                {
                    // The fight creates the hero with this map and the cell's index; troopQueue
                    // and troopLv come straight from the formation data.
                    MapFight.Instance.CreateInitHero(mapTile.troopId, mapTile.troopQueue, mapTile.troopLv, mapTile.index, this);
                }

                // 创建额外的GameObject
                if (mapTile.objs != null && mapTile.objs.Length > 0)
                {
                    for (int i = 0; i < mapTile.objs.Length; i++)
                    {
                        // Each entry is loaded by its prefab's name, so Prefab must be set. A
                        // holder keeps a single extra object, so with several entries the one
                        // whose load finishes last remains.
                        GetHolder(mapTile.index).SetExtraObj(mapTile.objs[i].Prefab.name, mapTile.objs[i].oriPos,
                            mapTile.objs[i].Rotation, mapTile.objs[i].Scale);
                    }
                }
            }
        }
    }

    private void InitPathFinding()
    {
        // A fresh PathCore receives a back-reference to this map, the formation's tiles and both
        // dimensions, then builds its tile groups.
        pathFinding = new PathCore();
        pathFinding.mapdata = this;
        pathFinding.Init(_formation.GetAllMapTiles(false), _formation.Dimension.x, _formation.Dimension.y);
        pathFinding.InitTileGroup();
    }

    public void UpdateLogic(float delta)
    {
        if (pathFinding != null)
        {
            pathFinding.UpdateLogic(delta);
        }
    }

    /// <summary>
    /// Rejects anything outside 0 to Dimension.x * Dimension.y - 1, then splits the index; with
    /// Dimension.y 5, index 12 gives (2, 2).
    /// </summary>
    public bool IsSceneCanUse(int index)
    {
        if (index < 0 || index >= formation.Dimension.x * formation.Dimension.y)
        {
            return false;
        }

        int tx = index / _formation.Dimension.y;
        int ty = index % _formation.Dimension.y;
        return _formation.Cells[tx, ty].IsCanUse;
    }

    public bool IsSceneCanUse(int tx, int ty)
    {
        if (tx < 0 || ty < 0 || tx >= _formation.Dimension.x || ty >= _formation.Dimension.y)
        {
            return false;
        }

        return _formation.Cells[tx, ty].IsCanUse;
    }

    public bool OutOfBound(int x, int y)
    {
        if (x < 0 || y < 0 || x >= formation.Dimension.x || y >= formation.Dimension.y)
            return true;
        return false;
    }

    public override void OnDestroy()
    {
        Release();
        base.OnDestroy();
    }

    /// <summary>
    /// No bounds check here, so index must be a valid holders position and the holders must already
    /// be loaded.
    /// </summary>
    public void RemoveHolderRegionBlock(int index)
    {
        holders[index].RemoveRegionBlock();
    }

    public void RemoveHolderRegionBlock(int tx, int ty)
    {
        if (tx < 0 || ty < 0 || tx >= _formation.Dimension.x || ty >= _formation.Dimension.y)
        {
            return;
        }

        int index = tx * _formation.Dimension.y + ty;
        RemoveHolderRegionBlock(index);
    }

    public void SetHolderRegionBlock(int index, int blockId, Vector3 pos, Vector3Int dir)
    {
        holders[index].ShowRegionBlock(blockId, pos, dir);
    }

    public void SetHolderRegionBlock(int tx, int ty, int blockId, Vector3 pos, Vector3Int dir)
    {
        if (tx < 0 || ty < 0 || tx >= _formation.Dimension.x || ty >= _formation.Dimension.y)
        {
            return;
        }

        int index = tx * _formation.Dimension.y + ty;
        SetHolderRegionBlock(index, blockId, pos, dir);
    }

    /// <summary>
    /// Assigning Id also updates the holder's availability: zero makes it available, and any other
    /// value does not.
    /// </summary>
    public void SetHolderHeroId(int index, int heroId, BattlePlayer player)
    {
        holders[index].Id = heroId;
        holders[index].SetBattlePlayer(player);
    }

    public void SetHolderHeroId(int tx, int ty, int heroId, BattlePlayer player)
    {
        if (tx < 0 || ty < 0 || tx >= _formation.Dimension.x || ty >= _formation.Dimension.y)
        {
            return;
        }

        int index = tx * _formation.Dimension.y + ty;
        holders[index].Id = heroId;
        holders[index].SetBattlePlayer(player);
    }

    /// <summary>
    /// 设置格子Block
    /// </summary>
    /// <param name="tx"></param>
    /// <param name="ty"></param>
    /// <param name="block"></param>
    public void AddTileBlock(int tx, int ty, uint block)
    {
        // Coordinates off the grid are silently ignored; otherwise the block value goes to the
        // path finder unchanged.
        if (tx < 0 || ty < 0 || tx >= _formation.Dimension.x || ty >= _formation.Dimension.y)
        {
            return;
        }

        pathFinding.AddBlock(tx, ty, block);
    }

    public void RemoveTileBlock(int tx, int ty, uint block)
    {
        if (tx < 0 || ty < 0 || tx >= _formation.Dimension.x || ty >= _formation.Dimension.y)
        {
            return;
        }

        pathFinding.RemoveBlock(tx, ty, block);
    }

    public void SetTileWalkable(int tx, int ty, bool walkable)
    {
        if (tx < 0 || ty < 0 || tx >= _formation.Dimension.x || ty >= _formation.Dimension.y)
        {
            return;
        }

        // Walkability changes go through the path finder, while TileWalkable below reads the
        // cell's own IsWalkable flag.
        pathFinding.UpdateTiles(tx, ty, walkable);
    }

    public void SetTileWalkable(int index, bool walkable)
    {
        // No range check is needed, because any out-of-range index yields a tx or ty that the
        // coordinate overload rejects. With Dimension.y 5, index -3 gives ty -3, and the cell
        // total gives tx equal to Dimension.x.
        int tx = index / _formation.Dimension.y;
        int ty = index % _formation.Dimension.y;
        SetTileWalkable(tx, ty, walkable);
    }

    public bool TileWalkable(int tx, int ty)
    {
        if (tx < 0 || ty < 0 || tx >= _formation.Dimension.x || ty >= _formation.Dimension.y)
        {
            return false;
        }

        return _formation.Cells[tx, ty].IsWalkable;
    }

    public bool TileWalkable(int index)
    {
        int tx = index / _formation.Dimension.y;
        int ty = index % _formation.Dimension.y;
        return TileWalkable(tx, ty);
    }

    public Vector3 GetTileCenter(int tx, int ty, int offsetx, int offsety)
    {
        // Offsets are added before the bounds check, so a shifted point off the grid returns
        // Vector3.zero.
        return GetTileCenter(tx + offsetx, ty + offsety);
    }

    public bool IsSceneBlock(int x, int y)
    {
        // Unlike the neighbouring helpers this has no bounds check, so coordinates off the grid
        // make the array access throw.
        return !_formation.Cells[x, y].IsWalkable;
    }

    public Vector3 GetTileCenter(int tx, int ty)
    {
        if (tx < 0 || ty < 0 || tx >= _formation.Dimension.x || ty >= _formation.Dimension.y)
        {
            return Vector3.zero;
        }

        return _formation.Cells[tx, ty].CenterPos;
    }

    public Vector3 GetTileCenter(int index)
    {
        int tx = index / _formation.Dimension.y;
        int ty = index % _formation.Dimension.y;
        return GetTileCenter(tx, ty);
    }

    public MapTileHolder GetNeareastTile(Vector3 center)
    {
        // Sorts a copy of the holders by distance to center, nearest first, and takes the first;
        // with no holders loaded, tiles[0] throws.
        MapTileHolder[] tiles = holders.ToArray();
        CommonSort(tiles, (a, b) => { return Vector3.Distance(a.transform.position, center) > Vector3.Distance(b.transform.position, center); });

        return tiles[0];
    }

    //通用数组排序
    public void CommonSort<T>(T[] sortArray, System.Func<T, T, bool> compareMethod)
    {
        // Bubble sort: each pass swaps neighbours for which compareMethod(a, b) is true, meaning a
        // belongs after b, and passes repeat until one makes no swap. compareMethod must return
        // false for equal elements, or the passes never end; equal elements keep their order.
        bool flag = false;
        do
        {
            flag = false;
            for (int i = 0; i < sortArray.Length - 1; i++)
            {
                if (compareMethod(sortArray[i], sortArray[i + 1]))
                {
                    T t = sortArray[i];
                    sortArray[i] = sortArray[i + 1];
                    sortArray[i + 1] = t;
                    flag = true;
                }
            }
        } while (flag);
    }

    public int GetHolderIndexByAngle(float angle, int index)
    {
        var x = index / this.DimensionY;
        var y = index % this.DimensionY;
        return GetHolderIndexByAngle(angle, x, y);
    }

    public int GetHolderIndexByAngle(float angle, int x, int y)
    {
        // Picks the neighbouring flat index for an angle in degrees, trying up to three neighbours
        // in a fixed order for each 90-degree sector. It checks grid bounds only, not occupancy.
        // In a 3-by-4 grid, (0, 2) at angle 0 returns (0 + 1) * 4 + 2 = 6.
        if (angle >= -45 && angle < 45)
        {
            //优先后右上左下
            if (x + 1 < this.DimensionX)
            {
                return (x + 1) * this.DimensionY + y;
            }

            if (y - 1 >= 0)
            {
                return x * this.DimensionY + y - 1;
            }

            if (y + 1 < this.DimensionY)
            {
                return x * this.DimensionY + y + 1;
            }
        }
        else if (angle >= 45 && angle < 135)
        {
            //优先右上左下后
            if (y - 1 >= 0)
            {
                return x * this.DimensionY + y - 1;
            }

            if (x - 1 >= 0)
            {
                return (x - 1) * this.DimensionY + y;
            }

            if (x + 1 < this.DimensionX)
            {
                return (x + 1) * this.DimensionY + y;
            }
        }
        else if (angle >= 135 || angle < -135)
        {
            //优先上左下后右
            if (x - 1 >= 0)
            {
                return (x - 1) * this.DimensionY + y;
            }

            if (y - 1 >= 0)
            {
                return x * this.DimensionY + y - 1;
            }

            if (y + 1 < this.DimensionY)
            {
                return x * this.DimensionY + y + 1;
            }
        }
        else if (angle >= -135 && angle < -45)
        {
            //优先左下后右上
            if (y + 1 < this.DimensionY)
            {
                return x * this.DimensionY + y + 1;
            }

            if (x - 1 >= 0)
            {
                return (x - 1) * this.DimensionY + y;
            }

            if (x + 1 < this.DimensionX)
            {
                return (x + 1) * this.DimensionY + y;
            }
        }

        // Reached when no preferred neighbour lies on the grid, as in a 1-by-1 grid, or when angle
        // is NaN; the cell then keeps its own index.
        return x * this.DimensionY + y;
    }

    public List<MapTileHolder> GetNearestHHolder(int index, bool right)
    {
        // Collects free holders (Id zero or less) next to index. It checks both vertical
        // neighbours, then rows y - 1, y and y + 1 in column x + 1 when right is true, or x - 1
        // otherwise. With Dimension.y 4, index 7 is (1, 3), so right checks (1, 2), (2, 3) and (2,
        // 2). Holders must be loaded, because a null from GetHolder is dereferenced.
        List<MapTileHolder> list = new List<MapTileHolder>();
        var x = index / DimensionY;
        var y = index % DimensionY;
        if (y - 1 >= 0)
        {
            if (GetHolder(x, y - 1).Id <= 0)
                list.Add(GetHolder(x, y - 1));
        }

        if (y + 1 < DimensionY)
        {
            if (GetHolder(x, y + 1).Id <= 0)
                list.Add(GetHolder(x, y + 1));
        }

        if (right)
        {
            if (x + 1 < DimensionX)
            {
                if (GetHolder(x + 1, y).Id <= 0)
                    list.Add(GetHolder(x + 1, y));
                if (y - 1 >= 0)
                {
                    if (GetHolder(x + 1, y - 1).Id <= 0)
                        list.Add(GetHolder(x + 1, y - 1));
                }

                if (y + 1 < DimensionY)
                {
                    if (GetHolder(x + 1, y + 1).Id <= 0)
                        list.Add(GetHolder(x + 1, y + 1));
                }
            }
        }
        else
        {
            if (x - 1 >= 0)
            {
                if (GetHolder(x - 1, y).Id <= 0)
                    list.Add(GetHolder(x - 1, y));
                if (y - 1 >= 0)
                {
                    if (GetHolder(x - 1, y - 1).Id <= 0)
                        list.Add(GetHolder(x - 1, y - 1));
                }

                if (y + 1 < DimensionY)
                {
                    if (GetHolder(x - 1, y + 1).Id <= 0)
                        list.Add(GetHolder(x - 1, y + 1));
                }
            }
        }

        return list;
    }

    public List<MapTileHolder> GetNearestVHolder(int index, bool up)
    {
        // The same search turned a quarter: the two horizontal neighbours, then columns x - 1, x
        // and x + 1 in row y - 1 when up is true, or y + 1 otherwise.
        List<MapTileHolder> list = new List<MapTileHolder>();
        var x = index / DimensionY;
        var y = index % DimensionY;

        if (x - 1 >= 0)
        {
            if (GetHolder(x - 1, y).Id <= 0)
                list.Add(GetHolder(x - 1, y));
        }

        if (x + 1 < DimensionX)
        {
            if (GetHolder(x + 1, y).Id <= 0)
                list.Add(GetHolder(x + 1, y));
        }

        if (up)
        {
            if (y - 1 >= 0)
            {
                if (GetHolder(x, y - 1).Id <= 0)
                    list.Add(GetHolder(x, y - 1));
                if (x - 1 >= 0)
                {
                    if (GetHolder(x - 1, y - 1).Id <= 0)
                        list.Add(GetHolder(x - 1, y - 1));
                }

                if (x + 1 < DimensionX)
                {
                    if (GetHolder(x + 1, y - 1).Id <= 0)
                        list.Add(GetHolder(x + 1, y - 1));
                }
            }
        }
        else
        {
            if (y + 1 < DimensionY)
            {
                if (GetHolder(x, y + 1).Id <= 0)
                    list.Add(GetHolder(x, y + 1));
                if (x - 1 >= 0)
                {
                    if (GetHolder(x - 1, y + 1).Id <= 0)
                        list.Add(GetHolder(x - 1, y + 1));
                }

                if (x + 1 < DimensionX)
                {
                    if (GetHolder(x + 1, y + 1).Id <= 0)
                        list.Add(GetHolder(x + 1, y + 1));
                }
            }
        }

        return list;
    }


    public List<Vector3> FindPath(Point start, Point end, uint blocks = uint.MaxValue)
    {
        // Converts the path finder's cell points to tile centers; when no path is found the result
        // is an empty list, never null.
        List<Vector3> ret = new List<Vector3>();
        List<Point> path = pathFinding.FindPath(start, end, blocks);
        if (path != null && path.Count > 0)
        {
            for (int i = 0; i < path.Count; i++)
            {
                var mapTile = _formation.Cells[path[i].x, path[i].y];
                ret.Add(mapTile.CenterPos);
            }
        }

        return ret;
    }

    public List<Vector3> FindShortest(Point start, uint blocks = uint.MaxValue)
    {
        // Unlike FindPath, this returns null when the path finder returns null, while an empty
        // path yields an empty list.
        var path = pathFinding.FindShortestToEnd(start, blocks);

        if (path != null)
        {
            List<Vector3> ret = new();
            for (int i = 0; i < path.Count; i++)
            {
                var mapTile = _formation.Cells[path[i].x, path[i].y];
                ret.Add(mapTile.CenterPos);
            }

            return ret;
        }

        return null;
    }

    public List<Vector3> GetPathWorldPos(List<Point> path)
    {
        if (path != null)
        {
            List<Vector3> ret = new();
            for (int i = 0; i < path.Count; i++)
            {
                var mapTile = _formation.Cells[path[i].x, path[i].y];
                ret.Add(mapTile.CenterPos);
            }

            return ret;
        }

        return null;
    }

    public List<Vector3> FindNearestBlock(GameBattler gb, uint btype = uint.MaxValue)
    {
        var start = gb.GetMapPoint();

        // The block group comes from the battler's own map, not from this instance; only its
        // walkable tiles become candidates.
        var group = gb.mapData.pathFinding.GetBlockGroup(start);
        if (group != null)
        {
            List<Point> points = new List<Point>();
            for (int i = 0; i < group.tiles.Count; i++)
            {
                var mapTile = gb.mapData.IsSceneBlock(group.tiles[i].x, group.tiles[i].y);
                if (!mapTile)
                {
                    points.Add(group.tiles[i]);
                }
            }

            //最近排序
            for (int i = 0; i < points.Count - 1; i++)
            {
                for (int j = 0; j < points.Count - 1 - i; j++)
                {
                    if (start.Distance(points[j]) > start.Distance(points[j + 1]))
                    {
                        var temp = points[j];
                        points[j] = points[j + 1];
                        points[j + 1] = temp;
                    }
                }
            }

            for (int i = 0; i < points.Count; i++)
            {
                // Stops at the first candidate, in distance order, that is a Manhattan neighbour
                // of start, and the method then returns null. Otherwise the first candidate with a
                // non-empty path wins.
                if (start.IsNeighbour(points[i], DistanceType.Manhattan))
                {
                    //直接交互
                    break;
                }

                var path = gb.mapData.FindPath(start, points[i], btype);
                if (path.Count > 0)
                {
                    return path;
                }
            }
        }

        // Also reached when start has no group or no candidate can be reached.
        return null;
    }


    /// <summary>
    /// Flat index to (x, y) and back: with Dimension.y 4, (2, 3) becomes 2 * 4 + 3 = 11, and 11
    /// becomes (11 / 4, 11 % 4) = (2, 3). Neither direction checks bounds.
    /// </summary>
    public Vector2Int MapIndexToVector(int index)
    {
        Vector2Int pos = new Vector2Int();
        pos.x = index / formation.Dimension.y;
        pos.y = index % formation.Dimension.y;
        return pos;
    }

    public int MapVectorToIndex(int x, int y)
    {
        int index = x * formation.Dimension.y + y;
        return index;
    }

    public int GetMapIndex(Vector3 pos)
    {
        Point p = GetMapPoint(pos);

        return p.x * formation.Dimension.y + p.y;
    }

    public bool IsEndPoint(Vector3 pos)
    {
        // Judged by row only: true when pos falls in the last row, y = Dimension.y - 1.
        Point p = GetMapPoint(pos);

        if (p.y == formation.Dimension.y - 1)
            return true;
        return false;
    }

    public Point GetMapPoint(Vector3 pos)
    {
        int x = -1;
        int y = -1;
        float oriX = 0;
        float oriY = 0;
        // oriX and oriY are the grid's outer corner at minimum x and maximum z. For a 4-by-4 grid
        // centered at 0, oriX is -2 and oriY is 2, half a tile past the first centers at -1.5 and
        // 1.5. With odd size 3, oriX is -1 - 0.5 = -1.5.
        oriX = _formation.CenterPosition.x - (_formation.Dimension.x / 2) * TileSize -
               (_formation.Dimension.x % 2 == 0 ? 0 : TileSize * 0.5f);
        oriY = _formation.CenterPosition.z + (_formation.Dimension.y / 2) * TileSize +
               (_formation.Dimension.y % 2 == 0 ? 0 : TileSize * 0.5f);
        // The int cast truncates toward zero, so a point less than a tile outside the low edge
        // maps to 0, not -1. With oriX -2, pos.x 1.9 gives 3.9 and x 3, while pos.x -2.5 gives
        // -0.5 and also x 0.
        x = (int)((pos.x - oriX) / TileSize);
        y = (int)((oriY - pos.z) / TileSize);

        return new Point(x, y);
    }

    public MapTileHolder GetHolder(int index)
    {
        // Returns null while holders are still loading or for indices past the end; a negative
        // index makes the list indexer throw.
        if (index < holders.Count)
        {
            return holders[index];
        }

        return null;
    }

    public MapTileHolder GetHolder(int x, int y)
    {
        // No bounds check: a y outside 0 to DimensionY - 1 folds into a neighbouring column, so
        // (0, DimensionY) gives the index of (1, 0).
        int index = x * DimensionY + y;
        return GetHolder(index);
    }

    public Point GetNearestExit(Point p)
    {
        // Targets the last row in p's column. If that cell is blocked, it searches outward one
        // column at a time, trying left before right: with p.x 2, columns 2 and 1 blocked and
        // column 3 open, the result is (3, last row). If no cell in the row is walkable, the
        // blocked starting point is returned.
        var pos = new Point(p.x, DimensionY - 1);
        if (formation.Cells[pos.x, pos.y].IsWalkable == false)
        {
            for (int i = 1; i < DimensionX; i++)
            {
                var x = pos.x - i;
                if (x >= 0 && formation.Cells[x, pos.y].IsWalkable)
                {
                    return new Point(x, pos.y);
                }

                x = pos.x + i;
                if (x < DimensionX && formation.Cells[x, pos.y].IsWalkable)
                {
                    return new Point(x, pos.y);
                }
            }
        }

        return pos;
    }

    public List<Vector3> FindPathToNearestExit(Point p, uint type = uint.MaxValue)
    {
        var p2 = GetNearestExit(p);
        return FindPath(p, p2, type);
    }

    public bool IsHolderAvailable(int index)
    {
        // An occupied holder (Id above zero) counts as available only when its player has no hero
        // at this holder's index or that hero is being dragged. Its player must have been set, as
        // SetHolderHeroId does. Otherwise the holder's own TowerAvailable flag decides.
        MapTileHolder tl = holders[index];
        bool state = tl.TowerAvailable;
        if (tl.Id > 0)
        {
            var hero = tl.player.GetHero(tl.index);
            return hero == null || hero.isDragState;
        }

        return state;
    }
    public void SetHolderMachine(Point p, int id, bool block = false)
    {
        // Holders are matched by their index field rather than by list position, and nothing
        // happens if none matches. With block false, the default here, the holder becomes
        // available.
        int vl = p.x * DimensionY + p.y;
        for (int i = 0; i < holders.Count; i++)
        {
            if (holders[i].index == vl)
            {
                holders[i].SetMachine(id, block);
                return;
            }
        }
    }
}

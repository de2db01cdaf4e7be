/*
 * Keeps a per-tile bit mask of blockers for a DX by DY map and turns it into walkability for
 * pathfinding. Bit 1 marks tiles the map data makes unwalkable, and bit 2 marks blocks placed at
 * runtime through UpdateTiles; a block mask picks which bits count. Runtime changes set a dirty
 * flag, and UpdateLogic then rebuilds the grid, regroups blocked tiles into connected groups and
 * raises the change events. Groups that reach both the left and the right edge count as blocking,
 * and the dig queries use them to find where a column is cut off.
 */
using System.Collections.Generic;
using Fighting.PathFind;
using UnityEngine;
using Grid = Fighting.PathFind.Grid;
public class PathCore
{
    /// <summary>
    /// A set of connected blocked tiles; DimX is kept so the group can tell whether it reaches the
    /// last column.
    /// </summary>
    public class TileGroup
    {
        private int DimX;
        private int DimY;
        public List<Point> tiles = new List<Point>();
        public TileGroup(int x,int y)
        {
            DimX = x;
            DimY = y;
        }

        public bool HasTile(Point p)
        {
            // Linear scan by Point equality.
            for (int i = 0; i < tiles.Count; i++)
            {
                if (tiles[i] == p)
                {
                    return true;
                }
            }
            return false;
        }

        public bool IsNeighbour(Point p)
        {
            for (int i = 0; i < tiles.Count; i++)
            {
                // A point joins the group if it neighbours any of its tiles under
                // Point.IsNeighbour with the Euclidean distance type.
                if (p.IsNeighbour(tiles[i], DistanceType.Euclidean))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// No duplicate check is made; InitTileGroup visits each tile once.
        /// </summary>
        public void AddTile(Point p)
        {
            tiles.Add(p);
        }

        public void AddTiles(List<Point> lp)
        {
            for (int i = 0; i < lp.Count; i++)
            {
                tiles.Add(lp[i]);
            }
        }

        //是否能完全堵住一个瓦片路径
        public bool BlockPath()
        {
            // True when the group touches column 0 and column DimX - 1, so it spans the full width
            // and a walker can't pass around it.
            bool hl = false;
            bool hr = false;
            for (int i = 0; i < tiles.Count; i++)
            {
                if (tiles[i].x == 0)
                {
                    hl = true;
                }

                if (tiles[i].x == DimX - 1)
                {
                    hr = true;
                }
            }

            return hl && hr;
        }
    }
    public delegate void DelUpdatePathCore(PathCore pc);
    public event DelUpdatePathCore onPathChange;
    public event DelUpdatePathCore onTilesWalkable;
    /// <summary>
    /// Set by UpdateTiles and cleared by UpdateGrid, so many tile changes within one update cost a
    /// single rebuild.
    /// </summary>
    bool dirty = false;
    /// <summary>
    /// Distance type passed to every pathfinding call; it stays Manhattan unless SetGlobalPathType
    /// changes it.
    /// </summary>
    private DistanceType dType = DistanceType.Manhattan;
    private Grid pathGrid;
    /// <summary>
    /// Walkability derived from tilesData under some block mask; FindPath and InitTileGroup both
    /// rewrite it.
    /// </summary>
    bool[,] tiles;
    int DX = 0;
    int DY = 0;
    public MapData mapdata;
    /// <summary>
    /// Bit flags per tile: 1 comes from the map data, 2 marks runtime blocks.
    /// </summary>
    uint[,] tilesData;
    int[] exitData;
    /// <summary>
    /// Tiles that went from blocked by bit 2 to free since the last onTilesWalkable call, with no
    /// duplicates.
    /// </summary>
    public List<Point> changeTile = new List<Point>();

    /// <summary>
    /// Connected groups of blocked tiles, rebuilt from scratch by InitTileGroup.
    /// </summary>
    List<TileGroup> tileGroup = new List<TileGroup>();
    /// <summary>
    /// True when any group spans the full width; cached by InitTileGroup.
    /// </summary>
    bool isBlocked = false;

    public void AddBlock(int x, int y, uint block)
    {
        var preblock = tilesData[x, y];
        // OR keeps the other bits, so 1 with block 2 becomes 3.
        preblock = preblock | block;
        tilesData[x, y] = preblock;
    }

    public void RemoveBlock(int x, int y, uint block)
    {
        // XOR with all ones flips every bit and gives the complement; ANDing with it clears only
        // the given bits, so 3 with block 2 becomes 1.
        block = block ^ uint.MaxValue;
        var preblock = tilesData[x, y];
        preblock = preblock & block;
        
        tilesData[x, y] = preblock;
    }

    public bool HasBlock(int x,int y,uint block)
    {
        var preblock = tilesData[x, y];
        // True if any of the given bits is set; the default full mask means any blocker at all.
        if ((preblock & block) == 0)
            return false;

        return true;
    }

    /// <summary>
    /// A tile is walkable when none of the masked bits is set; the default mask counts every
    /// blocker.
    /// </summary>
    void CalWalkTiles(uint blocks = uint.MaxValue) {
        for (int x = 0; x < DX; x++) {
            for (int y = 0; y < DY; y++) {
                if ((tilesData[x, y] & blocks) == 0)
                {
                    tiles[x, y] = true;
                }
                else
                {
                    tiles[x, y] = false;
                }
            }
        }
    }

    public void SetGlobalPathType(DistanceType _type)
    {
        dType = _type;
    }

    public void Destroy()
    {
        pathGrid = null;
        tiles = null;
        tilesData = null;
    }

    /// <summary>
    /// Walkable means none of the given bits is set, so with the default mask any blocker makes the
    /// tile unwalkable.
    /// </summary>
    public bool GetTileWalkable(int x, int y, uint block = uint.MaxValue) {
        return !HasBlock(x, y, block);
    }

    /// <summary>
    /// Array sizes come from x and y, and each listed tile writes bit 1 at its hvIndex when it is
    /// not walkable. Tiles missing from the list keep tilesData 0 but stay false in tiles until the
    /// next CalWalkTiles.
    /// </summary>
    public void Init(List<MapTile> maptiles, int x, int y)
    {
        tiles = new bool[x, y];
        tilesData = new uint[x, y];
        DX = x;
        DY = y;
        for (int xx = 0; xx < maptiles.Count; xx++)
        {
            var v = maptiles[xx].hvIndex;

            if (maptiles[xx].IsWalkable)
            {
                tilesData[v.x, v.y] = 0;
            }
            else
            {
                tilesData[v.x, v.y] = 1u;
            }

            tiles[v.x, v.y] = maptiles[xx].IsWalkable;
        }
        // The pathfinding grid starts from this walkability; later changes reach it through
        // UpdateGrid or FindPath.
        pathGrid = new Grid(tiles);

        // One zero entry per column.
        exitData = new int[DX];
        for (int i = 0; i < exitData.Length; i++)
        {
            exitData[i] = 0;
        }
    }

    public void UpdateTiles(int x,int y,bool walkable)
    {
        // Freeing a tile records it in changeTile only if bit 2 was actually set, so freeing an
        // open tile raises no event.
        if (walkable)
        {
            if (HasBlock(x, y, 2u))
            {
                Point p = new Point(x, y);
                if (!changeTile.Contains(p))
                {
                    changeTile.Add(p);
                }
            }
            RemoveBlock(x, y, 2u);
        }
        else
        {
            // Only bit 2 is touched, so a tile blocked by the map data stays blocked after it is
            // freed.
            AddBlock(x, y, 2u);
        }
        // The rebuild waits for the next UpdateLogic.
        dirty = true;
    }

    public void UpdateGrid()
    {
        dirty = false;
        // Uses the full mask, so the stored grid reflects every blocker.
        CalWalkTiles();
        pathGrid.UpdateGrid(tiles);
        InitTileGroup();
        if (onPathChange != null)
        {
            onPathChange(this);
        }

        // changeTile is cleared only after onTilesWalkable handlers have run, so without handlers
        // the points carry over to the next rebuild.
        if (onTilesWalkable != null&&changeTile.Count>0)
        {
            onTilesWalkable(this);
            changeTile.Clear();
        }
    }

    /// <summary>
    /// 给定一个开始点，从下方找到一个离自身横坐标比较近的可以到达终点的点，和起始点一起做一个路径，如果找不到则返回null
    /// for guide Script
    /// </summary>
    /// <param name="start">开始点</param>
    /// <param name="blocks">判断可以行走的类型</param>
    public List<Point> FindShortestToEnd(Point start,uint blocks = uint.MaxValue)
    {
        // A start in the last row has no row below it to search.
        if (start.y == DY - 1)
            return null;

        //从起点向下逐行寻找第一个格子变为有障碍物的行
        int dy = -1;
        // Scans the rows below start, stopping before the last row, for the first row with any
        // tile blocked under the given mask.
        for (int y = start.y + 1; y < DY - 1; y++)
        {
            for (int x = 0; x < DX; x++)
            {
                if (!GetTileWalkable(x,y,blocks))
                {
                    dy = y;
                    break;
                }
            }
            if (dy >= 0)
                break;
        }
        // When no blocked row is found, the last row becomes the target row.
        if (dy < 0)
            dy = DY - 1;

        //从这一行寻找横坐标离自身最近的可行走格子作为终点
        int minY = 100;
        int minx = -1;

        // Picks the walkable tile in the target row that is closest in x to the start; the first
        // one wins ties, and a distance of 100 or more is never picked. Start x 3 with walkable x
        // 2 and 5 gives x 2.
        for (int x = 0; x < DX; x++)
        {
            if (GetTileWalkable(x, dy, blocks))
            {
                if (Mathf.Abs(x - start.x) < minY)
                {
                    minY = Mathf.Abs(x - start.x);
                    minx = x;
                }
            }
        }

        if (minx >= 0)
        {
            // Only the closest candidate is tried; if no path reaches it, the method returns null
            // instead of trying the others.
            var ps = FindPath(start, new Point(minx, dy),blocks);
            if (ps != null)
            {
                return ps;
            }
        }

        return null;
    }

    public List<Point> FindPath(Point startPos, Point targetPos, uint blocks = uint.MaxValue)
    {
        // Rebuilds tiles under this mask and pushes them to the grid on each call, so the grid
        // holds this mask's walkability until the next rebuild.
        CalWalkTiles(blocks);
        pathGrid.UpdateGrid(tiles);
        var ps = Pathfinding.FindPath(pathGrid, startPos, targetPos, dType);
        return ps;
    }

    public void UpdateLogic(float delta)
    {
        if (dirty)
        {
            UpdateGrid();
        }
    }

    /// <summary>
    /// init TileGroup
    /// </summary>
    public void InitTileGroup()
    {
        // Recomputes tiles with the full mask first, because FindPath may have left a narrower
        // mask in them.
        tileGroup.Clear();
        CalWalkTiles();
        for (int x = 0; x < DX; x++)
        {
            for (int y = 0; y < DY; y++)
            {
                if (!tiles[x, y])
                {
                    var p = new Point(x,y);
                    bool hasN = false;
                    TileGroup hastg = null;
                    int i = 0;
                    // Each blocked tile joins the first group it touches. Any later group it also
                    // touches is merged into that one and removed, and i is not advanced because
                    // the next group shifts into slot i.
                    while (i < tileGroup.Count)
                    {
                        var tg = tileGroup[i];
                        if (tg.IsNeighbour(p))
                        {
                            if (hastg == null)
                            {
                                tg.AddTile(p);
                                hastg = tg;
                                i++;
                            }
                            else
                            {
                                hastg.AddTiles(tg.tiles);
                                tileGroup.RemoveAt(i);
                            }
                            hasN = true;
                        }
                        else
                        {
                            i++;
                        }
                    }

                    // A tile that touches no group starts a new one.
                    if (!hasN)
                    {
                        //add new Group
                        TileGroup ntg = new TileGroup(DX,DY);
                        ntg.AddTile(p);
                        tileGroup.Add(ntg);
                    }
                }
            }
        }

        // Cached for IsBlock and GetStrightBlock until the next rebuild.
        isBlocked = CalBlock();
    }

    /// <summary>
    /// 是否存在瓦片组，可以出现阻碍
    /// </summary>
    public bool IsBlock() {
        return isBlocked;
    }

    /// <summary>
    /// 挖掘，僵尸穿一列的宽度的直线向下挖
    /// 如果存在瓦片组横向阻碍了行走，那么返回该列中阻碍的位置
    /// </summary>
    public bool GetStrightBlock(Point p, out Point result) {
        // y equal to DY is one past the last row and means nothing was found.
        result = new Point(p.x, DY);

        if (!this.isBlocked) {
            return false;
        }

        List<TileGroup> ltg = new List<TileGroup>();
        for (int x = 0; x < tileGroup.Count; x++) {
            if (tileGroup[x].BlockPath()) {
                ltg.Add(tileGroup[x]);
            }
        }

        // Keeps the smallest y greater than p.y in column p.x among the full-width groups, so p at
        // (2,1) with group tiles (2,4) and (2,6) gives (2,4).
        for (int i = 0; i < ltg.Count; i++) {
            foreach (var pa in ltg[i].tiles) {
                if (pa.x == result.x && pa.y < result.y && pa.y > p.y) {
                    result.y = pa.y;
                }
            }
        }

        // True only if some blocking tile was found below p.
        if (result.y <= DY - 1) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 返回阻断这个位置的瓦片组
    /// </summary>
    public TileGroup GetBlockGroup(Point p) {
        // Walks down column p.x from the row after p, stopping before the last row, and returns
        // the group of the first blocked tile that belongs to a full-width group.
        for (int y = p.y + 1; y < DY - 1; y++) {
            if (!GetTileWalkable(p.x, y)) {
                Point np = new Point(p.x, y);
                for (int i = 0; i < tileGroup.Count; i++) {
                    if (tileGroup[i].HasTile(np) && tileGroup[i].BlockPath()) {
                        return tileGroup[i];
                    }
                }
            }
        }
        return null;
    }

    /// <summary>
    /// 寻找阻碍
    /// </summary>
    private bool CalBlock() {
        for (int i = 0; i < tileGroup.Count; i++) {
            if (tileGroup[i].BlockPath()) {
                return true;
            }
        }
        return false;
    }

    public void AddTileToGroup(Point p)
    {

    }

    public void RemoveTileFromGroup(Point p)
    {

    }
}

/*
 * Designer-edited asset describing a rectangular grid of MapTile cells centred on the origin. Init
 * rebuilds the grid to the current Dimension, keeping tiles that still fit, recomputing every
 * position and renumbering the indices. GetAllMapTiles flattens the grid into a cached list, and
 * CalAllEnemySpawnPoint collects the indices of spawn tiles. The static Current, CopyCurrent and
 * selection list are shared by every Formation and back the copy and paste helpers.
 */
using UnityEngine;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using System.Collections;
using Debug = UnityEngine.Debug;
using MapEditor;

public class Formation : Sirenix.OdinInspector.SerializedScriptableObject
{
    [HideInInspector]
    [SerializeField]
    public int Id;

    [HideInInspector]
    [SerializeField]
    public string Name;

    #region 编辑器相关
    //显示编辑前几条相关内容
    public int ShowLine;
#pragma warning disable 0649
    [TextArea]
    public string Commnent;
#pragma warning restore 0649
    #endregion

    #region 属性

    //阵型尺寸
    [Delayed]
    public Vector2Int Dimension = new Vector2Int(10, 10);

    //cell大小 = CellSize * CellSize
    [Delayed]
    public float CellSize = 1f;

    //起始位置
    public Vector3 CenterPosition = new Vector3(0f, 0f, 0f);

    [HideInInspector]
    private List<MapTile> allMapTiles;

    /// <summary>
    /// Yields the formation positions of the scene's MapGenerator, or a single zero vector when
    /// there is no generator or no scene data.
    /// </summary>
    private IEnumerable<Vector3> GetAllPos()
    {
        var go = FindObjectOfType<MapGenerator>();
        if (go == null || go.sceneData == null)
        {
            yield return Vector3.zero;
            yield break;
        }

        for (int cnt = 0; cnt < go.sceneData.formationPos.Length; cnt++)
        {
            yield return go.sceneData.formationPos[cnt];
        }
    }


    //阵型数据二维列表，这里选择二维数组，策划填表方便，适合随意调整阵型大小
    //由UI表格控制可以设计海量数据输入填写
    [Space(10)]
    public MapTile[,] Cells;//阵型数据
    #endregion

    private static float tileEditorOffset = 50f;

    /// <summary>
    /// The constructor rebuilds the grid at once, so a new asset already holds cells of the
    /// Dimension size.
    /// </summary>
    public Formation()
    {
        Init();
    }

    private void StartPosOnChange()
    {
        FindObjectOfType<MapGenerator>().transform.position = CenterPosition;
    }

    //阵型初始化,-寻址
    public void Init()
    {
        if (Current == null)
        {
            Debug.LogError("Current is NUll");
        }
        int width = Dimension.x;
        int height = Dimension.y;

        int index = 0;
        MapTile cell = null;

        // The first array index runs over Dimension.x and the second over Dimension.y, and indices
        // follow that order, so in a 10x10 grid Cells[2, 3] gets index 23.
        MapTile[,] CellsNew = new MapTile[Dimension.x, Dimension.y];
        for (int y = 0; y < Dimension.x; y++)
        {
            for (int x = 0; x < Dimension.y; x++)
            {
                // Existing tiles inside the new bounds are kept and only moved. Shrinking
                // therefore drops the outer tiles, and growing fills the new space with fresh
                // tiles.
                if (Cells != null && Cells.GetLength(0) > y && Cells.GetLength(1) > x && Cells[y, x] != null)
                {
                    Cells[y, x].position = CalCellPos(y, x);
                    CellsNew[y, x] = Cells[y, x];
                }
                else
                {
                    cell = new MapTile();
                    cell.position = CalCellPos(y, x);
                    cell.hvIndex = new Vector2Int(y, x);
                    cell.index = index;
                    CellsNew[y, x] = cell;
                }
                CellsNew[y, x].index = index;
                index++;
            }
        }

        Cells = CellsNew;
    }

    /// <summary>
    /// Centres the grid on the origin with z flipped, and even sizes shift by half a cell. Example
    /// for a 10x10 grid with CellSize 1: cell (0, 0) gives ix 5 and offset -5, so x = -5 + 0.5 =
    /// -4.5 and z = 5 - 0.5 = 4.5. With a width of 5, cell 0 gives x = -2 exactly.
    /// </summary>
    private Vector3 CalCellPos(int x, int y)
    {
        int ix = Dimension.x / 2;
        int iz = Dimension.y / 2;

        var offsetX = x - ix;
        var offsetZ = -1 * (y - iz);

        var _x = offsetX * CellSize + (Dimension.x % 2 == 0 ? CellSize / 2 : 0);
        var _z = offsetZ * CellSize - (Dimension.y % 2 == 0 ? CellSize / 2 : 0);
        Vector3 pos = new Vector3(_x, 0, _z);

        return pos;
    }

    private void OnDimensionChange()
    {
        Debug.Log("调整阵型尺寸");
        Init();
    }

    [HideInInspector]
    private List<MapTile> _mapTiles { get { return GetAllMapTiles(); } set { } }

    private void CopyCell()
    {
        CopyCurrent.Clone(Current);
    }
    private void ParseCell()
    {
        for (int i = 0; i < _selected.Count; i++)
        {
            _selected[i].Clone(CopyCurrent);
        }
    }

    public static bool _showCurrent = false;
    public static MapTile Current = new MapTile();
    public static MapTile CopyCurrent = new MapTile();

    private List<List<MapTile>> _paths;
    private static List<MapTile> _selected = new List<MapTile>();

    
    public List<MapTile> GetAllMapTiles(bool _editor = false)
    {
        // The list is cached after the first build; pass _editor true to rebuild it after Cells
        // changes. A size mismatch also caches an empty list.
        if (_editor || allMapTiles == null)
        {
            allMapTiles = new List<MapTile>();
            if (Cells == null)
            {
                return allMapTiles;
            }
            if (Dimension.x * Dimension.y != Cells.Length)
            {
                return allMapTiles;
            }
            for (int i = 0; i < Dimension.x; i++)
            {
                for (int j = 0; j < Dimension.y; j++)
                {
                    allMapTiles.Add(Cells[i, j]);
                }
            }
        }
        return allMapTiles;
    }

    [HideInInspector]
    public List<int> allEnemySpawnTile = new List<int>();
    /// <summary>
    /// Cells must already be built, and the result replaces the previous list.
    /// </summary>
    public void CalAllEnemySpawnPoint()
    {
        allEnemySpawnTile.Clear();

        var xLength = Cells.GetUpperBound(0);
        var yLength = Cells.GetUpperBound(1);
        for (var i = Cells.GetLowerBound(0); i <= xLength; i++)
        {
            for (var j = Cells.GetLowerBound(1); j <= yLength; j++)
            {
                MapTile tile = Cells[i, j];
                if (tile.IsEnemySpawnPoint)
                {
                    allEnemySpawnTile.Add(tile.index);
                }
            }
        }
    }
}

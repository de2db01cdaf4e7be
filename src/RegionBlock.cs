/*
 * Drives a marker on the battle grid. It stores a tile coordinate, moves its GameObject to that
 * tile's center just above the ground, and turns on one renderer chosen by mode. SetTile decides
 * whether the tile can take a placement, SetLvUpTile shows the level-up marker, and Show and Hide
 * add or clear overlays. dirty, set by SetPosition and cleared by Reset, makes UpdateLogic re-run
 * the availability check on each call while the block is not hidden.
 */
using UnityEngine;
using FairyGUI;

public class RegionBlock : GameActor
{
    private bool dirty;
    private bool blockAvailable = true;
    private int tileX;
    private int tileY;
    private bool hide = false;

    private table_game_region_block data;

    public override void Init(table_game_actor actorData)
    {
        // gameObject is set before base.Init; for any actor type other than
        // table_game_region_block the as cast leaves data null.
        gameObject = actorData.gameObject;
        data = actorData as table_game_region_block;
        base.Init(data);
    }

    public bool Dirty
    {
        get { return dirty; }
    }

    public bool Available
    {
        get { return blockAvailable; }
    }

    public void SetTile(int X, int Y, int mapId)
    {
        tileX = X;
        tileY = Y;
        Vector3 pos = MapFight.Instance.mapDatas[mapId].GetTileCenter(tileX, tileY);

        bool available = true;
        int dimensionX = MapFight.Instance.mapDatas[mapId].DimensionX;
        int dimensionY = MapFight.Instance.mapDatas[mapId].DimensionY;

        // tileY values 0 and 1 count as out of bounds, so those tiles are never available.
        if (tileX < 0 || tileX >= dimensionX || tileY < 2 || tileY >= dimensionY)
        {
            available = false;
        }
        else
        {
            // Inside the bounds, the tile must be usable by the scene, report its holder at
            // row-major index tileX * dimensionY + tileY as available, and have no boss on it; the
            // first failed test decides.
            if (!MapFight.Instance.mapDatas[mapId].IsSceneCanUse(tileX, tileY))
            {
                available = false;
            }
            else if (!MapFight.Instance.mapDatas[mapId].IsHolderAvailable(tileX * dimensionY + tileY))
            {
                available = false;
            }
            else if (MapFight.Instance.HasEnemyBossInside(tileX, tileY))
            {
                available = false;
            }
        }
        this.blockAvailable = available;
        SetPosition(pos, available);
    }

    public void UpdateLogic()
    {
        if (dirty && !hide)
        {
            SetTileOffset(0, 0, MapFight.Instance.localPlayer.teamId);
        }
    }

    public void SetTileOffset(int ox, int oy, int mapId, bool isStarLv = false)
    {
        // Offsets are added to the stored tile; UpdateLogic passes (0,0) to re-check the same
        // tile.
        tileX += ox;
        tileY += oy;
        if (isStarLv)
        {
            SetLvUpTile(tileX, tileY, mapId);
        }
        else
        {
            SetTile(tileX, tileY, mapId);
        }
    }

    public void SetPosition(Vector3 pos, bool flag = true)
    {
        // All renderers are switched off first, so only render[0] (available) or render[1]
        // (unavailable) is left on.
        for (int i = 0; i < data.render.Length; i++)
        {
            data.render[i].enabled = false;
        }
        hide = false;
        dirty = true;
        // Height is fixed at 0.02, so the marker sits just above the tile; only x and z come from
        // the tile center.
        gameObject.transform.position = new Vector3(pos.x, 0.02f, pos.z);
        if (flag)
        {
            data.render[0].enabled = true;
        }
        else
        {
            data.render[1].enabled = true;
        }
    }

    public void SetLvUpTile(int tileX, int tileY, int mapId)
    {
        this.tileX = tileX;
        this.tileY = tileY;
        for (int i = 0; i < data.render.Length; i++)
        {
            data.render[i].enabled = false;
        }
        Vector3 pos = MapFight.Instance.mapDatas[mapId].GetTileCenter(tileX, tileY);
        gameObject.transform.position = new Vector3(pos.x, 0.02f, pos.z);
        // Level-up mode marks the block hidden, which keeps UpdateLogic from replacing it, and it
        // always reports available.
        hide = true;
        blockAvailable = true;
        data.render[2].enabled = true;
    }

    public void Show(int tileX, int tileY, int mapId, bool isGuide = false)
    {
        // Show does not switch off other renderers, so render[3], and render[4] for a guide, are
        // added to whatever is already on.
        hide = false;
        Vector3 pos = MapFight.Instance.mapDatas[mapId].GetTileCenter(tileX, tileY);
        gameObject.transform.position = new Vector3(pos.x, 0.02f, pos.z);
        data.render[3].enabled = true;
        if (isGuide)
        {
            data.render[4].enabled = true;
        }
    }

    public void Hide()
    {
        hide = true;

        for (int i = 0; i < data.render.Length; i++)
        {
            data.render[i].enabled = false;
        }
    }

    public void Reset()
    {
        // Clearing dirty stops UpdateLogic from refreshing until SetPosition runs again.
        dirty = false;

        for (int i = 0; i < data.render.Length; i++)
        {
            data.render[i].enabled = false;
        }
    }

    public void GetXY()
    {
    }
}

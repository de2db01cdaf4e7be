/*
 * Drives the drag and drop of battle cards and of already placed heroes over a tile grid whose
 * tiles are indexed as tileX * DimensionY + tileY. DragBegin loads the card data and resets the
 * per-drag state. DragMove (pointer over a tile) and DragMoveOverScene (pointer at a free world
 * position) then move preview heroes, clamp a pivot tile so the whole formation fits the map, lay
 * out region blocks and refresh the highlighted attack range. DragEnd checks the pivot and sends a
 * deploy, star-up or move request through the local player, while CancelDrag and ClearHeros undo
 * the previews. The preview list, its parallel tile list, the highlighted range and the last
 * pointer and pivot tiles are shared by all of these, so DragBegin has to run before the move
 * calls.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// One instance serves one BattlePlayer, which receives every hero placed by PlaceHero; the map
/// dragged over is the one chosen by mapId in DragBegin.
/// </summary>
public class DragUtils
{
    /// <summary>
    /// Preview heroes for the current drag: index 0 is the pivot, and index j + 1 stands on troop
    /// offset j from Data.GetTroopsInfo, in the same order as holders.
    /// </summary>
    private List<BattleHero> Heros = new List<BattleHero>();
    private int CurTileIndex;
    /// <summary>
    /// Tile under the pointer at the last handled move; it is -1 until the first move of a drag,
    /// which is how DragMove and DragMoveOverScene detect that first move.
    /// </summary>
    private int LastTileIndex;
    /// <summary>
    /// Pivot tile after clamping by GetPovitPoint (for skills, the pointer tile itself); -1 means
    /// no pivot yet, and DragEnd then does only cleanup.
    /// </summary>
    private int LastPovitTileIndex; //当HeroData=null 是用作SkillData
    /// <summary>
    /// Tile indices currently highlighted. RemoveAttackRange only hides them and the next Refresh
    /// call replaces the list, so the hide must come first or the old tiles stay lit.
    /// </summary>
    private List<int> _attackRange = new List<int>();

    private int CardId;
    private int CardStep;
    private int HeroTroopsIndex = 0;//英雄所在兵种队列
    /// <summary>
    /// Attack area id handed to Data.GetTroopsByQueue when a hero card's range is computed.
    /// </summary>
    private int HeroAttackRangeId = 0;
    private int CardLevel;
    private config_card_unit HeroData;
    private config_card_skill SkillData;
    /// <summary>
    /// Target tiles for the previews, kept in the same order as Heros; DragEnd tweens Heros[i] to
    /// holders[i] after a drop made from off the grid.
    /// </summary>
    private List<MapTileHolder> holders = new List<MapTileHolder>();
    private BattleHero SelfBattleHero;
    private Vector3 LastPos;
    /// <summary>
    /// Grid size of the drag map. DimensionY converts between a tile index and (x, y), and both
    /// sizes bound the clamp in GetPovitPoint.
    /// </summary>
    private int DimensionY;
    private int DimensionX;

    /// <summary>
    /// Last visibility set by PlaceHeroShow, so repeated calls with the same value do not toggle
    /// the objects again.
    /// </summary>
    private bool isShowHero = false;
    /// <summary>
    /// Set while the pointer is off the grid. It forces DragMove to refresh on the next tile even
    /// when that tile equals the last one, and makes DragEnd animate the previews onto their tiles
    /// before sending.
    /// </summary>
    private bool isOverScene = false;

    /// <summary>
    /// Index into MapFight.Instance.mapDatas, taken from the local player's team id in DragBegin.
    /// </summary>
    private int mapId;
    /// <summary>
    /// World-space height added above a tile's position when heroes and previews are placed on it.
    /// </summary>
    private const float offset_y = 0.7f;
    /// <summary>
    /// Receives every hero created by PlaceHero.
    /// </summary>
    BattlePlayer player;
    public DragUtils(BattlePlayer player)
    {
        this.player = player;
    }

    /// <summary>
    /// Sets the placed hero being dragged. Null means the drag comes from a card, which switches
    /// DragMove, DragEnd and ClearHeros to their card branches.
    /// </summary>
    public void Init(BattleHero _self)
    {
        SelfBattleHero = _self;
    }

    /// <summary>
    /// Starts a drag. It stores the card's id, step, troop queue index, attack area id and level,
    /// shows the star-level hint, resets the pointer and pivot tiles to -1, reads the grid size
    /// from the team map and empties the preview and tile lists.
    /// </summary>
    public void DragBegin(int hero_Id, int step, int troopsId, int areaId, int level, int index = -1)
    {
        CardId = hero_Id;
        CardStep = step;
        CardLevel = level;
        HeroAttackRangeId = areaId;
        HeroTroopsIndex = troopsId;

        // Only one of SkillData or HeroData is loaded per drag. The other is cleared so the
        // HeroData/SkillData checks elsewhere see only this drag's card.
        if (GameUtil.GetSubType(CardId) == DXSubType.Skill)
        {
            SkillData = Data.GetSkillUnit(CardId, CardStep);
            HeroData = null;
        }
        else
        {
            HeroData = Data.GetCardUnit(CardId, level);
            SkillData = null;
        }

        // A placed hero gets its star effect shown; a card gets the star flag for its id.
        if (SelfBattleHero != null)
        {
            (PresenterMgr.Instance.GetView("fight") as FightView).ShowStarLvEffect(SelfBattleHero, true);
        }
        else
        {
            (PresenterMgr.Instance.GetView("fight") as FightView).ShowStarLvFlag(CardId, true);
        }

        // Both are -1 so that the next move call takes its first-move path.
        LastTileIndex = -1;
        LastPovitTileIndex = -1;
        isShowHero = false;

        mapId = MapFight.Instance.localPlayer.teamId;
        DimensionY = MapFight.Instance.mapDatas[mapId].DimensionY;
        DimensionX = MapFight.Instance.mapDatas[mapId].DimensionX;

        Heros.Clear();
        holders.Clear();
    }
    /// <summary>
    /// Handles the pointer at a world position pos that is not on a grid tile, with holder as the
    /// tile used for the pivot and range. On the first move it builds previews as DragMove does.
    /// Later it recomputes range and regions only when holder changes, and for hero cards it moves
    /// the previews to pos so they follow the pointer.
    /// </summary>
    public void DragMoveOverScene(MapTileHolder holder, Vector3 pos)
    {
        // Marks the drag as off-grid for the next DragMove and for DragEnd.
        isOverScene = true;
        if (LastTileIndex < 0)
        {
            if (HeroData != null)
            {
                FirstDragMove(holder, CardId, CardStep, HeroTroopsIndex, HeroAttackRangeId, CardLevel, pos);
            }
            else if (SkillData != null)
            {
                FirstDragSkillMove(holder, CardId, CardStep, HeroTroopsIndex, CardLevel);
            }
        }
        else
        {
            // Skill cards do not refresh here; only hero cards move their region and range.
            if (holder.index != LastTileIndex)
            {
                if (HeroData != null)
                {
                    ChangeTileHolder(holder);
                }
                // LastPos changes only on a tile change, so the follow block below runs whenever
                // pos differs from that tile's position.
                LastPos = holder.transform.position;
            }
        }

        if (LastPos != pos)
        {
            if (HeroData != null)
            {
                if (Heros.Count > 0)
                {
                    //在地格上面做处理
                    LastPovitTileIndex = GetPovitPoint(holder.index, CardId, CardStep, HeroTroopsIndex);

                    // The pivot preview sits exactly at pos, with no offset_y. SaveHolder then
                    // records the tiles the formation would land on, which DragEnd tweens to.
                    Heros[0].transform.position = pos;
                    SaveHolder();
                    List<Vector2Int> troops = Data.GetTroopsInfo(CardId, HeroTroopsIndex);
                    if (troops is {Count: > 0})
                    {
                        for (int j = 0; j < troops.Count; j++)
                        {
                            // Troop members follow at their grid offsets, x on world x and y on
                            // world z; for example, offset (1, -1) from pos (3, 0, 5) gives (4, 0,
                            // 4).
                            Heros[j + 1].transform.position = new Vector3(pos.x + troops[j].x, pos.y, pos.z + troops[j].y);
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Handles the pointer over a grid tile, adding offset to the previews' positions. For a card
    /// (no SelfBattleHero) it builds the previews on the first move and then refreshes regions,
    /// range and star hint when the tile changes. For a placed hero it draws an arrow from the hero
    /// and shifts its regions and range by the pivot's change.
    /// </summary>
    public void DragMove(MapTileHolder holder, Vector3 offset)
    {
        if (holder != null)
        {
            if (SelfBattleHero == null)
            {
                if (HeroData != null)
                {
                    // Hero already standing on the tile, if any, used for the star-up test below.
                    BattleHero tower = null;
                    if (holder.Id > 0)
                    {
                        config_card_unit config_tower = Data.GetCardUnit(holder.Id, CardLevel);
                        tower = MapFight.Instance.localPlayer.GetHero(holder.index);
                    }

                    // First move of the drag: FirstDragMove sets up previews, regions and range,
                    // and the return skips the position update below for this call.
                    if (LastTileIndex < 0)
                    {
                        isOverScene = false;
                        FirstDragMove(holder, CardId, CardStep, HeroTroopsIndex, HeroAttackRangeId, CardLevel, offset);
                        return;
                    }
                    else
                    {
                        // isOverScene forces a refresh on return from off the grid even onto the
                        // same tile, because the previews were moved freely in the meantime.
                        if (holder.index != LastTileIndex || isOverScene)
                        {
                            isOverScene = false;
                            (PresenterMgr.Instance.GetView("fight") as FightView).ShowLine(holder.transform.position);
                            // An empty preview list means PlaceHeroLittle found none cached; a
                            // matching star-up target then only gets the level-up region,
                            // otherwise the first-move setup runs again.
                            if (Heros.Count <= 0)
                            {
                                if (IsCanStarLv(HeroData, tower))
                                {
                                    SetStarLvTileRegion();
                                }
                                else
                                {
                                    FirstDragMove(holder, CardId, CardStep, HeroTroopsIndex, HeroAttackRangeId, CardLevel, offset);
                                }
                                SaveHolder();

                            }
                            else
                            {
                                ChangeTileHolder(holder);
                                SaveHolder();
                            }
                        }
                    }
                    // Runs on every move, not only on tile changes, so the previews track offset
                    // continuously.
                    PlaceHeroLittleUpdate(holder, HeroData.id, offset);
                }
                else if (SkillData != null)
                {
                    if (holder.Id > 0)
                    {
                        config_card_skill config_tower = Data.GetSkillUnit(holder.Id, CardStep);
                    }

                    if (LastTileIndex < 0)
                    {
                        isOverScene = false;
                        FirstDragSkillMove(holder, CardId, CardStep, HeroTroopsIndex, CardLevel);
                    }
                    else
                    {
                        // Skill drags never update LastTileIndex after the first tile, so this
                        // runs on every move away from that tile; the pivot check inside
                        // ChangeSkillTileHolder avoids repeated refreshes.
                        if (holder.index != LastTileIndex || isOverScene)
                        {
                            isOverScene = false;

                            ChangeSkillTileHolder(holder);
                        }
                    }
                }
            }
            else
            {
                // Dragging a placed hero: the arrow runs from the hero to the tile, flattened to y
                // = 0 at both ends.
                Vector3 startPos = SelfBattleHero.transform.position;
                Vector3 _startPos = new Vector3(startPos.x, 0, startPos.z);
                Vector3 toPos = holder.transform.position;
                Vector3 _endpos = new Vector3(toPos.x, 0, toPos.z);
                MapFight.Instance.arrowCurve.ShowLine(_startPos, _endpos);

                // First move of a hero drag: request region blocks, lay them at the new pivot,
                // hide the hero's children and their star effects, show the range and fill the
                // previews.
                if (LastPovitTileIndex < 0)
                {
                    FirstReqTileRegion();
                    // The pivot is clamped with the dragged hero's own id, so the clamp follows
                    // its formation.
                    LastPovitTileIndex = GetPovitPoint(holder.index, SelfBattleHero._data.id, CardStep, HeroTroopsIndex);
                    SetNormalTileRegion();

                    // Children stay hidden for the rest of the drag; DragEnd reactivates them.
                    for (int i = 0; i < SelfBattleHero.AllChildren.Count; i++)
                    {
                        SelfBattleHero.AllChildren[i].gameObject.SetActive(false);
                        SelfBattleHero.AllChildren[i].RemoveStarLvUpEff();
                    }

                    //移除攻击范围显示
                    RemoveAttackRange();

                    //重新计算攻击范围地块
                    int tileX = LastPovitTileIndex / DimensionY;
                    int tileY = LastPovitTileIndex % DimensionY;
                    RefreshAttackRange(tileX, tileY, CardId, CardStep, HeroTroopsIndex, HeroAttackRangeId);

                    //显示攻击范围
                    ShowAttackRange();
                    PlaceHeroLittle(holder, SelfBattleHero._data.id, SelfBattleHero._data.level, SelfBattleHero.troopsIndex, SelfBattleHero.level, offset);
                }
                else
                {
                    // Compared with the clamped pivot, so on a tile that clamps elsewhere this
                    // block runs on each move with zero offsets.
                    if (holder.index != LastPovitTileIndex)
                    {
                        int OldTileX = LastPovitTileIndex / DimensionY;
                        int OldTileY = LastPovitTileIndex % DimensionY;
                        LastPovitTileIndex = GetPovitPoint(holder.index, SelfBattleHero._data.id, CardStep, HeroTroopsIndex);
                        // Region blocks are shifted by the pivot's change rather than laid out
                        // again; for example, pivot 19 to 28 with DimensionY 8 is (2, 3) to (3,
                        // 4), giving offsetX 1 and offsetY 1.
                        int offsetX = LastPovitTileIndex / DimensionY - OldTileX;
                        int offsetY = LastPovitTileIndex % DimensionY - OldTileY;
                        // 引导特殊处理
                        if (MapGuide.Instance != null && MapGuide.Instance.cachePauseGuide.IsGuide)
                        {
                            // While a guide step is paused, the blocks' last argument comes from
                            // the guide's tile-to-tile check instead of the star-up test; the
                            // hero's current tile is turned into an index with the holder's
                            // DimensionY.
                            int fromTileIndex = SelfBattleHero.TilePos.x * holder.DimensionY + SelfBattleHero.TilePos.y;
                            for (int i = 0; i < MapFight.Instance.currRegionBlock.Count; i++)
                            {
                                MapFight.Instance.currRegionBlock[i].SetTileOffset(offsetX, offsetY, mapId, MapGuide.Instance.CheckOnlyTileToTile(fromTileIndex, LastPovitTileIndex));
                            }
                        }
                        else
                        {
                            for (int i = 0; i < MapFight.Instance.currRegionBlock.Count; i++)
                            {
                                // Outside a guide, the flag is whether the dragged hero can
                                // star-upgrade the hero on the target tile.
                                MapFight.Instance.currRegionBlock[i].SetTileOffset(offsetX, offsetY, mapId, IsCanStarLv(MapFight.Instance.localPlayer.GetHero(holder.index)));
                            }
                        }

                        //移除攻击范围显示
                        RemoveAttackRange();

                        //重新计算攻击范围地块
                        int tileX = LastPovitTileIndex / DimensionY;
                        int tileY = LastPovitTileIndex % DimensionY;
                        RefreshAttackRange(tileX, tileY, CardId, CardStep, HeroTroopsIndex, HeroAttackRangeId);

                        //显示攻击范围
                        ShowAttackRange();
                        // Previews follow the pointer tile, not the clamped pivot, because
                        // PlaceHeroLittleUpdate positions them from holder.index.
                        PlaceHeroLittleUpdate(holder, SelfBattleHero._data.id, offset);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Shows or hides all previews only when the requested state changes. Hiding also resets the
    /// region blocks and unhighlights the attack range on every call, even when the previews are
    /// already hidden.
    /// </summary>
    public void PlaceHeroShow(bool _isShow)
    {
        if (isShowHero != _isShow)
        {
            isShowHero = _isShow;
            if (Heros.Count > 0)
            {
                for (int i = 0; i < Heros.Count; i++)
                {
                    Heros[i].gameObject.SetActive(isShowHero);
                }
            }
        }
        if (_isShow == false)
        {
            HideRegion();
            RemoveAttackRange();
        }
    }


    /// <summary>
    /// Ends the preview state. It deactivates and forgets the previews and their tiles and resets
    /// the region blocks, then turns off either the dragged hero's star effect or the card's star
    /// flag, never both.
    /// </summary>
    public void ClearHeros()
    {
        if (Heros.Count > 0)
        {
            for (int i = 0; i < Heros.Count; i++)
            {
                Heros[i].gameObject.SetActive(false);
            }

            Heros.Clear();
            holders.Clear();
        }
        HideRegion();
        if (SelfBattleHero != null)
        {
            (PresenterMgr.Instance.GetView("fight") as FightView).ShowStarLvEffect(SelfBattleHero, false);
            return;
        }
        (PresenterMgr.Instance.GetView("fight") as FightView).ShowStarLvFlag(CardId, false);
    }

    //在作战区部署出兵卡
    public void DragCardInSpace(int cardId, int troopIndex, int _level, MapTileHolder holder)
    {
        PlaceHero(holder, cardId, troopIndex, _level);
    }
    /// <summary>
    /// Creates the real formation: the pivot hero on holder, then one hero per troop offset, each
    /// added as a child of the pivot, and finally activates the battle AI. DimensionY is taken from
    /// holder, so this works without DragBegin.
    /// </summary>
    public void PlaceHero(MapTileHolder holder, int heroid, int troopindex, int _level)
    {
        DimensionY = holder.DimensionY;

        int holderIndex = holder.index;
        BattleHero tower = PlaceHero(holder, heroid, troopindex, _level, true);
        List<Vector2Int> troops = Data.GetTroopsInfo(heroid, troopindex);
        if (troops is {Count: > 0})
        {
            // Member tiles are built from (x, y); for example, holder 19 with DimensionY 8 is (2,
            // 3), and offset (1, 0) gives (3, 3), index 27.
            int pointTileX = holderIndex / DimensionY;
            int pointTileY = holderIndex % DimensionY;
            for (int i = 0; i < troops.Count; i++)
            {
                int otherTileX = pointTileX + troops[i].x;
                int otherTileY = pointTileY + troops[i].y;
                int olderOtherIndex = otherTileX * DimensionY + otherTileY;
                MapTileHolder otherholder = holder.mapData.GetHolder(olderOtherIndex);
                BattleHero otherTower = PlaceHero(otherholder, heroid, troopindex, _level, false);

                tower.AddChild(otherTower);
                otherTower.SetPovit(tower);
            }
        }
        GameMap.Instance.ActiveBattlerAI();
    }
    /// <summary>
    /// Creates one hero on holder, registers it with MapFight and the player and binds it to its
    /// tile. It starts offset_y above the tile top (tile y + 0.1) and tweens down to that height
    /// over 0.2 s; isPovit decides whether its head bar is shown.
    /// </summary>
    private BattleHero PlaceHero(MapTileHolder holder, int heroId, int troopIndex, int _level, bool isPovit)
    {
        config_card_unit config_card = Data.GetCardUnit(heroId, _level);
        BattleHero hero = MapFight.Instance.CreateHero(config_card, troopIndex, _level, holder.mapData, true, isPovit);
        hero.transform.name = config_card.name + "_" + config_card.id;
        Data.GetTroopByQueue(heroId, _level, HeroTroopsIndex);
        Vector3 UpPos = holder.transform.position;
        UpPos.y += 0.1f;
        hero.transform.name = config_card.name + "_" + config_card.id;
        hero.transform.position = new Vector3(UpPos.x, UpPos.y + offset_y, UpPos.z);
        hero.SetMapData(holder.mapData);
        hero.ShowOrHideHeadBar(isPovit);
        MapFight.Instance.AddActor(hero, -1);
        player.AddHero(hero);
        hero.SetTilePosIndex(holder.index, holder.mapData, player);

        hero.transform.DOLocalMoveY(UpPos.y, 0.2f);//弹出效果
        return hero;
    }
    /// <summary>
    /// Finishes a drag at LastPovitTileIndex. A skill card gets a bounds check and a deploy; a hero
    /// card sends a star-up when dropped on a matching hero, or a deploy when the tile is free and
    /// the region blocks allow it. A placed hero sends a star-up or a move, and only while
    /// MapFight.isCachePause is set.
    /// </summary>
    public void DragEnd()
    {
        MapFight.Instance.arrowCurve.ShowOrHideLine(false);
        MapTileHolder holder = null;

        // A pivot of -1 means no tile was reached during the drag.
        if (LastPovitTileIndex >= 0)
        {
            holder = GetTileHolder(LastPovitTileIndex, mapId);
            if (holder != null)
            {
                if (SelfBattleHero == null)
                {
                    //部署卡片
                    if (GameUtil.GetSubType(CardId) == DXSubType.Skill)
                    {
                        // These locals shadow the fields with the holder's own grid size.
                        int DimensionX = holder.DimensionX;
                        int DimensionY = holder.DimensionY;
                        // Skills must land at least two rows in from both y edges; for example,
                        // with DimensionY 10 only TileY 2 to 7 is accepted.
                        if (holder.TileX < 0 || holder.TileX >= DimensionX || holder.TileY < 2 || holder.TileY >= DimensionY - 2)
                        {
                            TipsManager.inst.ShowTips("该地块不可放置");
                        }
                        else
                        {
                            MapFight.Instance.localPlayer.SendDragCard(CardId, CardStep, HeroTroopsIndex, CardLevel, LastPovitTileIndex, mapId);
                        }
                    }
                    else
                    {
                        // Set only when the tile is empty and the region blocks are available; it
                        // gates the deploy below.
                        bool star = false;
                        if (holder.Id > 0)
                        {
                            BattleHero tower = holder.player.GetHero(LastPovitTileIndex);
                            // Star level 3 is the cap; a lower hero can take a star-up when
                            // IsCanStarLv finds the same card id.
                            if (tower.StartLv < 3)
                            {
                                if (IsCanStarLv(HeroData, tower))
                                {
                                    if (tower.IsPovit)
                                    {
                                        // The temporary star preview lives on the pivot's head
                                        // bar, so a child hero reaches it through its Povit.
                                        tower.headBar.ShowOrHideTempStarLevel(tower.StartLv + 1, false);
                                    }
                                    else
                                    {
                                        tower.Povit.headBar.ShowOrHideTempStarLevel(tower.StartLv + 1, false);
                                    }
                                    // Previews are cleared before the request, and the return
                                    // skips the star flag refresh at the end.
                                    ClearHeros();
                                    MapFight.Instance.localPlayer.SendDragStarLvUp(CardId, CardStep, HeroTroopsIndex, LastPovitTileIndex, mapId);
                                    return;
                                }
                                else
                                {
                                    TipsManager.inst.ShowTips(Data.GetLanguage("fight_lvfail_tips"));
                                }
                            }
                            else if (tower.StartLv == 3)
                            {
                                TipsManager.inst.ShowTips(Data.GetLanguage("fight_lvmax_tips"));
                            }
                        }
                        else
                        {
                            if (MapFight.Instance.RegionBlockAvailable())
                            {
                                star = true;
                            }
                            else
                            {
                                TipsManager.inst.ShowTips("该地块不可放置");
                            }
                        }
                        if (star)
                        {
                            if (Heros.Count > 0)
                            {
                                // Dropped straight from a grid move: the request is sent at once.
                                if (isOverScene == false)
                                {
                                    ClearHeros();
                                    TroopsEditor.Troops troop = Data.GetTroopByQueue(CardId, CardStep, HeroTroopsIndex);
                                    // Single-tile troops deploy at the pivot, wider ones at their
                                    // middle tile along the orientation; for example, horizontal
                                    // Occupy 3 at pivot (2, 4) with DimensionY 8 gives (3, 4),
                                    // index 28. Vertical troops shift to lower y, and Occupy 2
                                    // rounds to the pivot itself.
                                    if (troop.Occupy == 1)
                                    {
                                        MapFight.Instance.localPlayer.SendDragCard(CardId, CardStep, HeroTroopsIndex, CardLevel, LastPovitTileIndex, holder.mapData.ID);
                                    }
                                    else if (troop.Occupy > 1)
                                    {
                                        int deployIndex = 0;
                                        int tileX = LastPovitTileIndex / holder.mapData.DimensionY;
                                        int tileY = LastPovitTileIndex % holder.mapData.DimensionY;
                                        if (troop.orientation == TroopsEditor.Troops.TroopsOrientation.Troops_Horizontal)
                                        {
                                            deployIndex = (tileX + (troop.Occupy - 1) / 2) * holder.mapData.DimensionY + tileY;
                                        }
                                        else
                                        {
                                            deployIndex = tileX * holder.mapData.DimensionY + tileY - (troop.Occupy - 1) / 2;
                                        }
                                        MapFight.Instance.localPlayer.SendDragCard(CardId, CardStep, HeroTroopsIndex, CardLevel, deployIndex, holder.mapData.ID);
                                    }
                                }
                                else
                                {
                                    // Dropped from off the grid: each preview tweens to its saved
                                    // tile over 0.5 s, and the deploy is sent and the previews
                                    // cleared only when the last tween completes, counted by the
                                    // shared index.
                                    int index = 0;
                                    for (int i = 0; i < Heros.Count; i++)
                                    {
                                        Heros[i].transform.DOMove(holders[i].transform.position, 0.5f).OnComplete(() =>
                                        {
                                            index++;
                                            if (index == Heros.Count)
                                            {
                                                TroopsEditor.Troops troop = Data.GetTroopByQueue(CardId, CardStep, HeroTroopsIndex);
                                                if (troop.Occupy == 1)
                                                {
                                                    MapFight.Instance.localPlayer.SendDragCard(CardId, CardStep, HeroTroopsIndex, CardLevel, LastPovitTileIndex, holder.mapData.ID);
                                                }
                                                else if (troop.Occupy > 1)
                                                {
                                                    int deployIndex = 0;
                                                    int tileX = LastPovitTileIndex / holder.mapData.DimensionY;
                                                    int tileY = LastPovitTileIndex % holder.mapData.DimensionY;
                                                    if (troop.orientation == TroopsEditor.Troops.TroopsOrientation.Troops_Horizontal)
                                                    {
                                                        deployIndex = (tileX + (troop.Occupy - 1) / 2) * holder.mapData.DimensionY + tileY;
                                                    }
                                                    else
                                                    {
                                                        deployIndex = tileX * holder.mapData.DimensionY + tileY - (troop.Occupy - 1) / 2;
                                                    }
                                                    MapFight.Instance.localPlayer.SendDragCard(CardId, CardStep, HeroTroopsIndex, CardLevel, deployIndex, holder.mapData.ID);
                                                }
                                                ClearHeros();
                                            }
                                        });
                                    }
                                }
                            }
                        }
                        else
                        {
                            // A drop that did not qualify for deployment removes the previews.
                            Destory();
                        }
                    }
                }
                else
                {
                    //拖动或升级网格英雄
                    ClearHeros();
                    // Children hidden on the first move are shown again.
                    for (int i = 0; i < SelfBattleHero.AllChildren.Count; i++)
                    {
                        SelfBattleHero.AllChildren[i].gameObject.SetActive(true);
                    }
                    // Requests are sent only while the battle is in its cached pause; otherwise
                    // the method returns without refreshing the star flags.
                    if (MapFight.Instance.isCachePause)
                    {
                        BattleHero _hero = MapFight.Instance.localPlayer.GetHero(LastPovitTileIndex);
                        if (_hero != null)
                        {
                            // A star-up needs a matching target that is the same card as this
                            // drag. Any other target, or no target, falls back to a move when the
                            // region blocks allow it.
                            if (IsCanStarLv(_hero))
                            {
                                if (_hero._data.id == CardId)
                                {
                                    MapFight.Instance.localPlayer.SendDragHeroStarLvUp(SelfBattleHero, holder.index, holder.mapData);
                                    return;
                                }
                                else
                                {
                                    if (MapFight.Instance.RegionBlockAvailable())
                                    {
                                        MapFight.Instance.localPlayer.SendDragHero(SelfBattleHero, holder.index, holder.mapData);
                                    }
                                }
                            }
                            else
                            {
                                if (MapFight.Instance.RegionBlockAvailable())
                                {
                                    MapFight.Instance.localPlayer.SendDragHero(SelfBattleHero, holder.index, holder.mapData);
                                }
                            }
                        }
                        else
                        {
                            if (MapFight.Instance.RegionBlockAvailable())
                            {
                                MapFight.Instance.localPlayer.SendDragHero(SelfBattleHero, holder.index, holder.mapData);
                            }
                        }
                    }
                    else
                    {
                        return;
                    }
                }
            }
        }
        else
        {
            // Without a pivot, only a hero drag needs its previews cleared here.
            if (SelfBattleHero != null)
            {
                ClearHeros();
            }
        }

        // Refreshes the star flags after any drop that did not return early.
        var _view = PresenterMgr.Instance.GetView("fight") as FightView;
        if (_view != null && _view.State == ViewState.Open)
        {
            _view.ShowStarLvFlag();
        }
    }
    /// <summary>
    /// Aborts a drag without sending anything: it unhighlights the range, hides the arrow when a
    /// MapFight exists, clears the previews and refreshes the star flags.
    /// </summary>
    public void CancelDrag()
    {
        RemoveAttackRange();
        if (MapFight.Instance != null)
        {
            MapFight.Instance.arrowCurve.ShowOrHideLine(false);
        }
        Destory();

        var _view = PresenterMgr.Instance.GetView("fight") as FightView;
        if (_view != null && _view.State == ViewState.Open)
        {
            _view.ShowStarLvFlag();
        }
    }
    /// <summary>
    /// Cleanup entry point used by DragEnd and CancelDrag, doing the same as ClearHeros.
    /// </summary>
    public void Destory()
    {
        ClearHeros();
    }
    /// <summary>
    /// 生成小英雄
    /// </summary>
    private void PlaceHeroLittle(MapTileHolder holder, int heroid, int step, int troopindex, int _level, Vector3 offset)
    {
        // Fills Heros from the cached preview list for heroid rather than creating heroes. If none
        // is cached, Heros stays empty, which DragMove treats as having no previews. The pivot
        // preview goes on holder and the troop members on their x/z offsets, all activated.
        Heros.Clear();
        if (MapFight.Instance.dragBattleHeroDic.TryGetValue(heroid, out List<BattleHero> _list))
        {
            for (int i = 0; i < _list.Count; i++)
            {
                Heros.Add(_list[i]);
            }

            Vector3 pos = holder.transform.position;
            Heros[0].transform.position = pos;
            Heros[0].gameObject.SetActive(true);
            List<Vector2Int> troops = Data.GetTroopsInfo(heroid, troopindex);
            if (troops is {Count: > 0})
            {
                for (int i = 0; i < troops.Count; i++)
                {
                    Heros[i + 1].transform.position = new Vector3(pos.x + troops[i].x, pos.y, pos.z + troops[i].y);
                    Heros[i + 1].gameObject.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// Creates one preview hero at pos (passing false to CreateHero where PlaceHero passes true)
    /// and records holder so holders stays parallel to the created heroes.
    /// </summary>
    private BattleHero PlaceHeroLittle(Vector3 pos, int heroId, int step, int troopindex, int _level, MapTileHolder holder, bool isPovit = false)
    {
        config_card_unit config_card = Data.GetCardUnit(heroId, _level);
        BattleHero hero = MapFight.Instance.CreateHero(config_card, troopindex, _level, holder.mapData, false, isPovit);
        hero.transform.name = config_card.name + "_" + config_card.id;
        hero.transform.name = config_card.name + "_" + config_card.id;
        hero.transform.position = pos;

        holders.Add(holder);
        return hero;
    }

    /// <summary>
    /// Creates one preview hero offset_y above holder. Multi-tile troops instead get offset plus
    /// half a unit per extra tile along x (horizontal) or z (vertical); for example, Occupy 3
    /// shifts by 1.0.
    /// </summary>
    private BattleHero PlaceHeroLittle(MapTileHolder holder, int heroId, int step, int troopindex, int _level, bool isPovit, Vector3 offset)
    {
        config_card_unit config_card = Data.GetCardUnit(heroId, _level);
        BattleHero hero = MapFight.Instance.CreateHero(config_card, troopindex, _level, holder.mapData, false, isPovit);
        hero.transform.name = config_card.name + "_" + config_card.id;
        TroopsEditor.Troops troop = Data.GetTroopByQueue(heroId, step, HeroTroopsIndex);
        if (troop.Occupy == 1)
        {
            Vector3 UpPos = holder.transform.position;
            UpPos.y += offset_y;
            hero.transform.name = config_card.name + "_" + config_card.id;
            hero.transform.position = UpPos;
            hero.SetMapData(holder.mapData);

            holders.Add(holder);
            return hero;
        }
        else
        {
            if (troop.orientation == TroopsEditor.Troops.TroopsOrientation.Troops_Horizontal)
            {
                hero.transform.name = config_card.name + "_" + config_card.id;
                hero.transform.position = holder.transform.position + offset + new Vector3(0.5f * (troop.Occupy - 1), offset_y, 0);
                hero.SetMapData(holder.mapData);

                holders.Add(holder);
                return hero;
            }
            else
            {
                hero.transform.name = config_card.name + "_" + config_card.id;
                hero.transform.position = holder.transform.position + offset + new Vector3(0, offset_y, 0.5f * (troop.Occupy - 1));
                hero.SetMapData(holder.mapData);

                holders.Add(holder);
                return hero;
            }
        }
    }
    /// <summary>
    /// Repositions the existing previews for the pointer tile plus offset on each move. Single-tile
    /// troops put each member on its own tile; multi-tile troops move only the pivot preview,
    /// shifted as in PlaceHeroLittle.
    /// </summary>
    private void PlaceHeroLittleUpdate(MapTileHolder holder, int heroid, Vector3 offset)
    {
        // The pointer tile, not the clamped pivot.
        int CurTileIndex = holder.index;
        MapTileHolder _holder = MapFight.Instance.mapDatas[mapId].GetHolder(CurTileIndex);
        TroopsEditor.Troops troop = Data.GetTroopByQueue(heroid, CardStep, HeroTroopsIndex);
        if (troop.Occupy == 1)
        {
            Vector3 pos = _holder.transform.position + offset;
            Heros[0].transform.position = pos + new Vector3(0, offset_y, 0);
            List<Vector2Int> troops = Data.GetTroopsInfo(heroid, HeroTroopsIndex);
            if (troops is {Count: > 0})
            {
                int pointTileX = CurTileIndex / DimensionY;
                int pointTileY = CurTileIndex % DimensionY;
                for (int j = 0; j < troops.Count; j++)
                {
                    int otherTileX = pointTileX + troops[j].x;
                    int otherTileY = pointTileY + troops[j].y;
                    int olderOtherIndex = otherTileX * DimensionY + otherTileY;
                    // Members whose tile lies off the map fall back to pos plus the raw offset.
                    // The otherTileY < DimensionY test catches row wrap: with DimensionY 8, tile
                    // (2, 7) plus (0, 1) gives index 24, which is (3, 0), a valid but different
                    // tile.
                    if (olderOtherIndex >= 0 && olderOtherIndex < MapFight.Instance.mapDatas[mapId].holders.Count && otherTileY < DimensionY)
                    {
                        MapTileHolder other = MapFight.Instance.mapDatas[mapId].GetHolder(olderOtherIndex);
                        Heros[j + 1].gameObject.SetActive(true);
                        Heros[j + 1].transform.position = other.transform.position + offset + new Vector3(0, offset_y, 0);
                    }
                    else
                    {
                        Heros[j + 1].transform.position = new Vector3(pos.x + troops[j].x, pos.y + offset_y, pos.z + troops[j].y);
                        Heros[j + 1].gameObject.SetActive(true);
                    }
                }
            }
        }
        else
        {
            Vector3 pos = _holder.transform.position + offset;
            if (troop.orientation == TroopsEditor.Troops.TroopsOrientation.Troops_Horizontal)
            {
                Heros[0].transform.position = pos + new Vector3(0.5f * (troop.Occupy - 1), offset_y, 0);
            }
            else
            {
                Heros[0].transform.position = pos + new Vector3(0, offset_y, 0.5f * (troop.Occupy - 1));
            }
        }
    }
    /// <summary>
    /// Asks MapFight for one region block per occupied tile, Occupy tiles for the pivot and for
    /// each troop member; for example, 2 members with Occupy 1 need 3 blocks. This must run before
    /// the Set…TileRegion calls, which index currRegionBlock from 0.
    /// </summary>
    private void FirstReqTileRegion()
    {
        TroopsEditor.Troops troop = Data.GetTroopByQueue(CardId, CardStep, HeroTroopsIndex);
        List<Vector2Int> troops = Data.GetTroopsInfo(CardId, HeroTroopsIndex);
        if (troops is {Count: > 0})
        {
            MapFight.Instance.GetRegionBlocks((troops.Count + 1) * troop.Occupy);
        }
        else
        {
            MapFight.Instance.GetRegionBlocks(troop.Occupy);
        }
    }
    /// <summary>
    /// Lays the requested region blocks in level-up mode from the pointer tile LastTileIndex.
    /// Single-tile troops use block 0 for the pivot and block j + 1 for member j, leaving the
    /// blocks of off-map members untouched; wider troops fill Occupy blocks toward higher x or
    /// lower y.
    /// </summary>
    private void SetStarLvTileRegion()
    {
        int tileX = LastTileIndex / DimensionY;
        int tileY = LastTileIndex % DimensionY;

        TroopsEditor.Troops troop = Data.GetTroopByQueue(CardId, CardStep, HeroTroopsIndex);
        if (troop.Occupy == 1)
        {
            MapFight.Instance.currRegionBlock[0].SetLvUpTile(tileX, tileY, MapFight.Instance.localPlayer.teamId);
            List<Vector2Int> troops = Data.GetTroopsInfo(CardId, HeroTroopsIndex);
            if (troops is {Count: > 0})
            {
                for (int j = 0; j < troops.Count; j++)
                {
                    if (IsOutOfBound(tileX + troops[j].x, tileY + troops[j].y, mapId))
                        continue;

                    MapFight.Instance.currRegionBlock[j + 1].SetLvUpTile(tileX + troops[j].x, tileY + troops[j].y, MapFight.Instance.localPlayer.teamId);
                }
            }
        }
        else
        {
            if (troop.orientation == TroopsEditor.Troops.TroopsOrientation.Troops_Horizontal)
            {
                for (int i = 0; i < troop.Occupy; i++)
                {
                    MapFight.Instance.currRegionBlock[i].SetLvUpTile(tileX + i, tileY, mapId);
                }
            }
            else if (troop.orientation == TroopsEditor.Troops.TroopsOrientation.Troops_Vertical)
            {
                for (int i = 0; i < troop.Occupy; i++)
                {
                    MapFight.Instance.currRegionBlock[i].SetLvUpTile(tileX, tileY - i, mapId);
                }
            }
        }
    }
    /// <summary>
    /// Same layout as SetStarLvTileRegion but in normal mode and from the clamped pivot
    /// LastPovitTileIndex.
    /// </summary>
    private void SetNormalTileRegion()
    {
        int tileX = LastPovitTileIndex / DimensionY;
        int tileY = LastPovitTileIndex % DimensionY;

        TroopsEditor.Troops troop = Data.GetTroopByQueue(CardId, CardStep, HeroTroopsIndex);
        if (troop.Occupy == 1)
        {
            MapFight.Instance.currRegionBlock[0].SetTile(tileX, tileY, mapId);
            List<Vector2Int> troops = Data.GetTroopsInfo(CardId, HeroTroopsIndex);
            if (troops is {Count: > 0})
            {
                for (int j = 0; j < troops.Count; j++)
                {
                    if (IsOutOfBound(tileX + troops[j].x, tileY + troops[j].y, mapId))
                        continue;

                    MapFight.Instance.currRegionBlock[j + 1].SetTile(tileX + troops[j].x, tileY + troops[j].y, mapId);
                }
            }
        }
        else
        {
            if (troop.orientation == TroopsEditor.Troops.TroopsOrientation.Troops_Horizontal)
            {
                for (int i = 0; i < troop.Occupy; i++)
                {
                    MapFight.Instance.currRegionBlock[i].SetTile(tileX + i, tileY, mapId);
                }
            }
            else if (troop.orientation == TroopsEditor.Troops.TroopsOrientation.Troops_Vertical)
            {
                for (int i = 0; i < troop.Occupy; i++)
                {
                    MapFight.Instance.currRegionBlock[i].SetTile(tileX, tileY - i, mapId);
                }
            }
        }
    }

    /// <summary>
    /// Moves a hero by the difference between its current TilePos and holder's tile, then resets
    /// its skill target. The dragged SelfBattleHero, when set, takes precedence over the argument,
    /// and the DimensionY field must already be set.
    /// </summary>
    public void ChangeTilePos(BattleHero BattleHero, MapTileHolder holder)
    {
        if (SelfBattleHero != null)
        {
            int tileX = holder.index / DimensionY;
            int tileY = holder.index % DimensionY;

            int oldTileX = SelfBattleHero.TilePos.x;
            int oldTileY = SelfBattleHero.TilePos.y;

            SelfBattleHero.ChangeTilePos(tileX - oldTileX, tileY - oldTileY, holder.mapData);
            SelfBattleHero.ResetSkillTarget();
        }
        else
        {
            int tileX = holder.index / DimensionY;
            int tileY = holder.index % DimensionY;

            int oldTileX = BattleHero.TilePos.x;
            int oldTileY = BattleHero.TilePos.y;

            BattleHero.ChangeTilePos(tileX - oldTileX, tileY - oldTileY, holder.mapData);
            BattleHero.ResetSkillTarget();
        }
    }
    /// <summary>
    /// First skill move: the pointer tile becomes both LastTileIndex and the pivot, with no
    /// clamping, and the skill range is shown around it.
    /// </summary>
    private void FirstDragSkillMove(MapTileHolder holder, int CardId, int CardStep, int TroopIndex, int CardLevel)
    {
        int _holderIndex = holder.index;
        LastTileIndex = _holderIndex;
        if (_holderIndex != LastPovitTileIndex)
        {
            //移除攻击范围显示
            RemoveAttackRange();
            //重新计算攻击范围地块
            int tileX = LastTileIndex / MapFight.Instance.mapDatas[mapId].DimensionY;
            int tileY = LastTileIndex % MapFight.Instance.mapDatas[mapId].DimensionY;

            RefreshSkillRange(tileX, tileY, CardId, CardStep);
            LastPovitTileIndex = LastTileIndex;
            //显示攻击范围
            ShowAttackRange();
        }
    }
    /// <summary>
    /// First hero-card move. It records the pointer tile, computes the clamped pivot and, when that
    /// changed, rebuilds the range around the pointer tile. It then fills the previews, requests
    /// region blocks and lays them in level-up mode when the hero on the tile can be star-upgraded,
    /// otherwise in normal mode.
    /// </summary>
    private void FirstDragMove(MapTileHolder holder, int heroId, int step, int troopIndex, int area_id, int _level, Vector3 offset)
    {
        int _holderIndex = holder.index;
        LastTileIndex = _holderIndex;
        int pointTileIndex = GetPovitPoint(holder.index, heroId, step, troopIndex);
        if (pointTileIndex != LastPovitTileIndex)
        {

            //移除攻击范围显示
            RemoveAttackRange();
            //重新计算攻击范围地块
            int tileX = LastTileIndex / MapFight.Instance.mapDatas[mapId].DimensionY;
            int tileY = LastTileIndex % MapFight.Instance.mapDatas[mapId].DimensionY;

            RefreshAttackRange(tileX, tileY, heroId, step, troopIndex, area_id);
            LastPovitTileIndex = pointTileIndex;
            //显示攻击范围
            ShowAttackRange();
        }
        PlaceHeroLittle(holder, heroId, step, troopIndex, _level, offset);
        FirstReqTileRegion();
        if (IsCanStarLv(HeroData, MapFight.Instance.localPlayer.GetHero(holder.index)))
        {
            SetStarLvTileRegion();
        }
        else
        {
            SetNormalTileRegion();
        }
    }
    /// <summary>
    /// Rebuilds holders as the pivot tile followed by one tile per troop offset, in the order of
    /// Heros, for DragEnd's tween.
    /// </summary>
    private void SaveHolder()
    {
        holders.Clear();
        MapTileHolder _holder = GetTileHolder(LastPovitTileIndex, mapId);
        holders.Add(_holder);
        int pointTileX = _holder.index / DimensionY;
        int pointTileY = _holder.index % DimensionY;
        List<Vector2Int> troops = Data.GetTroopsInfo(CardId, HeroTroopsIndex);
        if (troops is {Count: > 0})
        {
            for (int i = 0; i < troops.Count; i++)
            {
                int otherTileX = pointTileX + troops[i].x;
                int otherTileY = pointTileY + troops[i].y;
                int olderOtherIndex = otherTileX * DimensionY + otherTileY;
                MapTileHolder otherholder = MapFight.Instance.mapDatas[mapId].GetHolder(olderOtherIndex);

                holders.Add(otherholder);
            }
        }
    }
    /// <summary>
    /// Refreshes the skill range when the pointer reaches a tile other than the current pivot,
    /// which then becomes that tile.
    /// </summary>
    private void ChangeSkillTileHolder(MapTileHolder holder)
    {
        if (LastPovitTileIndex != holder.index)
        {
            //移除攻击范围显示
            RemoveAttackRange();
            //重新计算攻击范围地块
            int tileX = holder.index / DimensionY;
            int tileY = holder.index % DimensionY;

            RefreshSkillRange(tileX, tileY, CardId, CardStep);
            ShowAttackRange();
            LastPovitTileIndex = holder.index;
        }
    }
    /// <summary>
    /// Handles a tile change for a hero card. The pivot is clamped again, and only if it moved does
    /// this rebuild the range, shift the region blocks by the pivot's change, and move the
    /// temporary star preview from lastHero to the hero on the new pivot when a star-up is
    /// possible.
    /// </summary>
    private void ChangeTileHolder(MapTileHolder holder)
    {
        LastTileIndex = holder.index;
        int oldTileX = LastPovitTileIndex / DimensionY;
        int oldTileY = LastPovitTileIndex % DimensionY;

        int pointTileIndex = GetPovitPoint(holder.index, CardId, CardStep, HeroTroopsIndex);
        if (LastPovitTileIndex != pointTileIndex)
        {
            //移除攻击范围显示
            RemoveAttackRange();
            //重新计算攻击范围地块
            int pointTileX = pointTileIndex / DimensionY;
            int pointTileY = pointTileIndex % DimensionY;

            RefreshAttackRange(pointTileX, pointTileY, CardId, CardStep, HeroTroopsIndex, HeroAttackRangeId);
            //显示攻击范围
            ShowAttackRange();
            LastPovitTileIndex = pointTileIndex;
            int offsetX = LastPovitTileIndex / DimensionY - oldTileX;
            int offsetY = LastPovitTileIndex % DimensionY - oldTileY;
            BattleHero tower = MapFight.Instance.localPlayer.GetHero(LastPovitTileIndex);
            bool starLv = IsCanStarLv(HeroData, tower);

            // During a guide that pins a hero to a tile, the blocks' flag comes from the guide
            // instead of the star-up test.
            if (MapGuide.Instance != null && MapGuide.Instance.onlyHeroAtTile.heroId != 0)
            {
                for (int i = 0; i < MapFight.Instance.currRegionBlock.Count; i++)
                {
                    MapFight.Instance.currRegionBlock[i].SetTileOffset(offsetX, offsetY, mapId, MapGuide.Instance.CheckOnlyHeroAtTile(CardId, LastPovitTileIndex));
                }
            }
            else
            {
                for (int i = 0; i < MapFight.Instance.currRegionBlock.Count; i++)
                {
                    MapFight.Instance.currRegionBlock[i].SetTileOffset(offsetX, offsetY, mapId, starLv);
                }
            }
            // Hides the preview left on the previously hovered hero, through its pivot when it is
            // a child.
            if (lastHero != null)
            {
                if (lastHero.IsPovit)
                {
                    lastHero.headBar.ShowOrHideTempStarLevel(lastHero.StartLv + 1, false);
                }
                else
                {
                    lastHero.Povit.headBar.ShowOrHideTempStarLevel(lastHero.StartLv + 1, false);
                }
            }

            // lastHero becomes the hero on the new pivot unless tower.IsChildren(lastHero) is
            // true.
            if (tower != null && !tower.IsChildren(lastHero))
            {
                lastHero = tower;
            }
            if (starLv && tower != null)
            {
                if (tower.IsPovit)
                {
                    tower.headBar.ShowOrHideTempStarLevel(tower.StartLv + 1, true);
                }
                else
                {
                    tower.Povit.headBar.ShowOrHideTempStarLevel(tower.StartLv + 1, true);
                }
            }
        }
    }
    /// <summary>
    /// Hero whose head bar may be showing a temporary star preview; it is kept across drags.
    /// </summary>
    private BattleHero lastHero;

    /// <summary>
    /// Thin lookup on the map selected by the mapId argument; GetTileHolder below does the same for
    /// holders.
    /// </summary>
    public bool IsOutOfBound(int tilex, int tiley, int mapId)
    {
        return MapFight.Instance.mapDatas[mapId].OutOfBound(tilex, tiley);
    }
    public MapTileHolder GetTileHolder(int holderIndex, int mapId)
    {
        return MapFight.Instance.mapDatas[mapId].GetHolder(holderIndex);
    }
    /// <summary>
    /// Clamps the pointer tile to a pivot whose whole formation fits inside the grid and returns
    /// its index. The formation's bounding box starts at the pivot (all offsets 0) and widens with
    /// each troop offset; horizontal troops also extend Occupy - 1 tiles toward higher x, vertical
    /// ones toward lower y. For example, with DimensionX 5 and DimensionY 8, index 39 is (4, 7);
    /// one member at (1, 0) with Occupy 1 clamps x to 5 - 1 - 1 = 3, giving 31.
    /// </summary>
    public int GetPovitPoint(int holderIndex, int heroId, int step, int troopIndex)
    {
        //计算兵种占用最小列和最大列
        Vector2Int tileIndex = new Vector2Int(holderIndex / DimensionY, holderIndex % DimensionY);
        TroopsEditor.Troops troop = Data.GetTroopByQueue(heroId, step, troopIndex);
        List<Vector2Int> troops = Data.GetTroopsInfo(heroId, troopIndex);
        int minOffsetX = 0;
        int maxOffsetX = 0;
        int minOffsetY = 0;
        int maxOffsetY = 0;
        if (troops.Count > 0)
        {
            for (int i = 0; i < troops.Count; i++)
            {
                if (troops[i].x < minOffsetX)
                {
                    minOffsetX = troops[i].x;
                }
                if (troops[i].x > maxOffsetX)
                {
                    maxOffsetX = troops[i].x;
                }
                if (troops[i].y < minOffsetY)
                {
                    minOffsetY = troops[i].y;
                }
                if (troops[i].y > maxOffsetY)
                {
                    maxOffsetY = troops[i].y;
                }
            }
        }
        if (troop.Occupy == 1)
        {
            if (tileIndex.x + minOffsetX < 0)
                tileIndex.x = -minOffsetX;
            if (tileIndex.x + maxOffsetX >= DimensionX)
                tileIndex.x = DimensionX - 1 - maxOffsetX;
            if (tileIndex.y + minOffsetY < 0)
                tileIndex.y = -minOffsetY;
            if (tileIndex.y + maxOffsetY >= DimensionY)
                tileIndex.y = DimensionY - 1 - maxOffsetY;
        }
        else
        {
            if (troop.orientation == TroopsEditor.Troops.TroopsOrientation.Troops_Horizontal)
            {
                if (tileIndex.x + minOffsetX < 0)
                    tileIndex.x = -minOffsetX;
                if (tileIndex.x + maxOffsetX + (troop.Occupy - 1) >= DimensionX)
                    tileIndex.x = DimensionX - 1 - maxOffsetX - (troop.Occupy - 1);
            }
            else if (troop.orientation == TroopsEditor.Troops.TroopsOrientation.Troops_Vertical)
            {
                // Vertical troops grow toward lower y; for example, Occupy 3 at y 1 with no member
                // below is moved up to y 2.
                if ((tileIndex.y + minOffsetY) - (troop.Occupy - 1) < 0)
                    tileIndex.y = -minOffsetY + troop.Occupy - 1;
                if (tileIndex.y + maxOffsetY >= DimensionY)
                    tileIndex.y = DimensionY - 1 - maxOffsetY;
            }
        }
        return tileIndex.x * DimensionY + tileIndex.y;
    }
    /// <summary>
    /// Resets every current region block.
    /// </summary>
    public void HideRegion()
    {
        for (int i = 0; i < MapFight.Instance.currRegionBlock.Count; i++)
        {
            MapFight.Instance.currRegionBlock[i].Reset();
        }
    }

    /// <summary>
    /// Whether a card of towerData can star-upgrade the placed hero tower: same card id and star
    /// level below 3, unless the guide forbids star-ups. It is false when either argument is null.
    /// </summary>
    public bool IsCanStarLv(config_card_unit towerData, BattleHero tower)
    {
        if (MapGuide.Instance != null && !MapGuide.Instance.CheckFightCanStarUp())
        {
            return false;
        }
        return tower != null && towerData != null && tower.StartLv < 3 && tower._data.id == towerData.id;
    }

    /// <summary>
    /// Whether the dragged placed hero can merge into tower: tower is not being dragged itself, the
    /// dragged hero is at star level 1, tower is below 3 and both share a card id. The guide check
    /// applies as in the other overload.
    /// </summary>
    public bool IsCanStarLv(BattleHero tower)
    {
        if (MapGuide.Instance != null && !MapGuide.Instance.CheckFightCanStarUp())
        {
            return false;
        }
        return tower != null && SelfBattleHero != null && tower.isDragState == false && SelfBattleHero.StartLv == 1 && tower.StartLv < 3 && tower._data.id == SelfBattleHero._data.id;
    }

    /// <summary>
    /// Rebuilds _attackRange for a skill from its att_area offsets around (TileX, TileY), skipping
    /// off-map tiles; no tiles are excluded for a formation.
    /// </summary>
    public void RefreshSkillRange(int TileX, int TileY, int CardId, int CardStep)
    {
        _attackRange.Clear();
        config_card_skill card = Data.GetSkillUnit(CardId, CardStep);
        List<Vector2Int> range = Data.GetAttackRange(card.att_area);
        for (int i = 0; i < range.Count; i++)
        {
            if (IsOutOfBound(range[i].x + TileX, range[i].y + TileY, mapId))
            {
                continue;
            }
            int _index = (range[i].x + TileX) * DimensionY + range[i].y + TileY;
            _attackRange.Add(_index);
        }
    }

    //重新计算攻击范围
    public void RefreshAttackRange(int tx, int ty, int heroId, int step, int troopId, int att_area_id)
    {
        // Rebuilds _attackRange for a hero from each range offset around (tx, ty) that is on the
        // map and not a tile of the formation. Multi-tile troops center the range on their middle
        // tile, (Occupy - 1) / 2 along +x or -y; for example, horizontal Occupy 3 with offset (1,
        // 0) at (2, 4) and DimensionY 8 gives (1 + 2 + 1) * 8 + 4 = 36.
        _attackRange.Clear();
        int TileX = tx;
        int TileY = ty;
        TroopsEditor.Troops _troop = Data.GetTroopsByQueue(heroId, step, troopId, att_area_id);
        List<Vector2Int> range = _troop.GetAttackRange();
        if (_troop.Occupy == 1)
        {
            for (int i = 0; i < range.Count; i++)
            {
                if (IsOutOfBound(range[i].x + TileX, range[i].y + TileY, mapId))
                {
                    continue;
                }
                // Offsets that match a troop member are skipped, so the formation's own tiles are
                // not highlighted.
                if (isTroopPos(range[i].x, range[i].y, _troop.GetTroopsInfo()))
                {
                    continue;
                }
                int _index = (range[i].x + TileX) * DimensionY + range[i].y + TileY;
                _attackRange.Add(_index);
            }
        }
        else if (_troop.Occupy > 1)
        {
            if (_troop.orientation == TroopsEditor.Troops.TroopsOrientation.Troops_Horizontal)
            {
                for (int i = 0; i < range.Count; i++)
                {
                    if (IsOutOfBound(range[i].x + TileX + (_troop.Occupy - 1) / 2, range[i].y + TileY, mapId))
                    {
                        continue;
                    }
                    if (isTroopPos(range[i].x + (_troop.Occupy - 1) / 2, range[i].y, _troop.GetTroopsInfo()))
                    {
                        continue;
                    }
                    int _index = (range[i].x + TileX + (_troop.Occupy - 1) / 2) * DimensionY + range[i].y + TileY;
                    _attackRange.Add(_index);
                }
            }
            else if (_troop.orientation == TroopsEditor.Troops.TroopsOrientation.Troops_Vertical)
            {
                for (int i = 0; i < range.Count; i++)
                {
                    if (IsOutOfBound(range[i].x + TileX, range[i].y + TileY - (_troop.Occupy - 1) / 2, mapId))
                    {
                        continue;
                    }
                    if (isTroopPos(range[i].x, range[i].y - (_troop.Occupy - 1) / 2, _troop.GetTroopsInfo()))
                    {
                        continue;
                    }
                    int _index = (range[i].x + TileX) * DimensionY + range[i].y + TileY - (_troop.Occupy - 1) / 2;
                    _attackRange.Add(_index);
                }
            }
        }
    }

    /// <summary>
    /// True when (tileX, tileY) equals any offset in troops; null or empty troops give false.
    /// </summary>
    public bool isTroopPos(int tileX, int tileY, List<Vector2Int> troops)
    {
        bool isPov = false;
        if (troops is {Count: > 0})
        {
            for (int i = 0; i < troops.Count; i++)
            {
                if (troops[i].x == tileX)
                {
                    if (troops[i].y == tileY)
                    {
                        isPov = true;
                        break;
                    }
                }
            }
        }
        return isPov;
    }


    /// <summary>
    /// Unhighlights the listed tiles but keeps the list, so a later ShowAttackRange would light
    /// them again.
    /// </summary>
    public void RemoveAttackRange()
    {
        for (int i = 0; i < _attackRange.Count; i++)
        {
            MapFight.Instance.mapDatas[mapId].GetHolder(_attackRange[i]).ShowRange(false);
        }
    }
    /// <summary>
    /// Highlights every tile in _attackRange on the drag map.
    /// </summary>
    public void ShowAttackRange()
    {
        for (int i = 0; i < _attackRange.Count; i++)
        {
            MapFight.Instance.mapDatas[mapId].GetHolder(_attackRange[i]).ShowRange(true);
        }
    }

}

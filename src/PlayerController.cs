/*
 * Turns mouse input into drags of heroes on the local player's tile grid. Update gates input on
 * the fight's pause and guide state. StartDrag raycasts to pick the hero under the cursor and
 * opens a session on DragUtils, Draging maps each later cursor position to a target tile index,
 * and DragEnd or DragCancel closes the session and clears the selection. _draging, _selHero,
 * indexOffset and lastIndex carry state between these steps, so StartDrag must run before Draging.
 * SendAction stamps the player id on outgoing actions while the controller is active.
 */
using System.Collections.Generic;
using UnityEngine;
using FairyGUI;

public class PlayerController : FightController
{
	private	int PID;

	/// <summary>
	/// Row and column distance from the touched cell to the pivot cell, added to the hovered tile
	/// index so that the pivot, not the touched cell, follows the cursor.
	/// </summary>
	private int[] indexOffset = new int[2];
	/// <summary>
	/// Screen pixels the cursor must move from _startPoint before a press counts as a drag out.
	/// </summary>
	private float MinDis = 50;
	private bool _draging;
	private bool _dragout;
	private Vector3 _startPoint;
	private Vector3 lastPos;
	/// <summary>
	/// Last tile index sent to DragMove; when the ray reaches no tile, Draging steps this index by
	/// one instead of computing it afresh.
	/// </summary>
	private int lastIndex;
	
    private DragUtils dragUtils;
	public	DragUtils Drag{
		get{return dragUtils;}
		set{dragUtils = value;}
	}
	
	private	float	drag_trigger_time = 0.5f;
	private BattleHero _selHero;

	public	BattlePlayer	target;

	private float mouseBtnDownTime;

    public PlayerController()
    {
    }

	public override void OnAttach(BattlePlayer target)
	{
		base.OnAttach(target);
		this.target = target;
		// Cached so SendAction can stamp each outgoing action with it.
		PID = player.ID;
        dragUtils = new DragUtils(target);
	}

	public override void Update(float delta)
	{
		base.Update(delta);
        // Input is ignored while paused, unless the pause is the cache pause used while dragging,
        // and also during a result screen or the boss-coming pause, and on a map that is not a fight.
        if (MapFight.Instance == null || MapFight.Instance.isGamePause && !MapFight.Instance.isCachePause || GameMap.Instance.isGameResult || MapFight.Instance.isBossComingPause)
        {
            return;
        }

        // While a guide view is open, a touch on any element inside its click mask, checked up the
        // parent chain, blocks all input for this frame.
        GObject obj = GRoot.inst.touchTarget;
        BaseView guideView = PresenterMgr.Instance.GetView("guide");
        if (guideView != null && guideView is GuideView && guideView.IsOpen)
        {
            while (obj != null)
            {
                if ((guideView as GuideView).isClickGuideMask(obj))
                {
                    return;
                }
                obj = obj.parent;
            }
        }
        // A press starts a drag only when none is in progress; StartDrag may still find no hero
        // and leave _draging false.
        if (Input.GetMouseButtonDown(0) && !_draging)
		{
			StartDrag();
		}
		if (Input.GetMouseButtonUp(0))
        {
            obj = GRoot.inst.touchTarget;
            while (obj != null)
            {
                if (obj.name.Equals("btn_upgrade2") || obj.name.Equals("btn_cancel"))
                {
                    return;
                }
                obj = obj.parent;
            }
            DragEnd();
            if (MapFight.Instance.isCachePause)
            {
                MapFight.Instance.OnChangeCachePause(MapFight.Instance.isCachePause);
            }
        }
        if (_draging)
        {
            // Cursor motion is only tracked during the cache pause; otherwise a held drag does
            // nothing until release.
            if (MapFight.Instance.isCachePause == false)
            {
                return;
            }

            // The first time the cursor is MinDis pixels away, the sound plays once and tile
            // tracking starts; e.g. a move from (100,100) to (130,140) is exactly 50, which is
            // enough.
            if (Vector3.Distance(_startPoint, Input.mousePosition) >= MinDis && !_dragout)
            {
                _dragout = true;
                SoundMgr.Instance.PlaySoundEffect(183003);
            }
            if (_dragout)
            {
                Draging();
            }
        }
	}

	private void StartDown()
	{
	}
	
	private void StartDrag(){
        // Each tile holder along the ray is checked in turn.
        foreach (RaycastHit hit in Physics.RaycastAll(Camera.main.ScreenPointToRay(Input.mousePosition)))
        {
            MapTileHolder holder = hit.collider.GetComponent<MapTileHolder>();
            if (holder != null)
            {
                // When the guide limits clicks to certain tiles, a tile outside that set ends the
                // whole search with no drag.
                if(MapGuide.Instance!=null && MapGuide.Instance.CheckSetOnlyClickTile())
                {
                    if(!MapGuide.Instance.CheckOnlyClickTile(holder.index))
                    {
                        return;
                    }
                }
                BattleHero battleHero = player.GetHero(holder.index);
                if (battleHero != null)
                {
                    dragUtils.RemoveAttackRange();
                    _startPoint = Input.mousePosition;
                    _draging = true;
                    _dragout = false;

                    // A multi-cell hero is dragged by its pivot; for a non-pivot cell the offset
                    // records where the pivot lies from it, e.g. touched cell (3,2) with pivot
                    // (2,2) gives (-1,0).
                    if (battleHero.IsPovit)
                    {
                        _selHero = battleHero;
                        indexOffset[0] = 0;
                        indexOffset[1] = 0;
                    }
                    else
                    {
                        _selHero = battleHero.Povit;
                        int pivotX = battleHero.Povit.TilePos.x;
                        int pivotY = battleHero.Povit.TilePos.y;
                        indexOffset[0] = pivotX - battleHero.TilePos.x;
                        indexOffset[1] = pivotY - battleHero.TilePos.y;
                    }
                    dragUtils.Init(_selHero);
                    battleHero.ChangeDragState(true);
                    int heroId = _selHero._data.id;
                    int heroLevel = _selHero._data.level;
                    int idx = _selHero.troopsIndex;
                    int curLevel = _selHero.level;
                    int atkRange = _selHero.AttackRangeId;
                    dragUtils.DragBegin(heroId, heroLevel, idx, atkRange, curLevel, -1);
                    TroopsEditor.Troops _troop = Data.GetTroopByQueue(heroId, heroLevel, idx);
                    // The tile the attack range is drawn from depends on how many cells the troop
                    // occupies and on its orientation.
                    if (_troop.Occupy == 1)
                    {
                        dragUtils.RefreshAttackRange(_selHero.TilePos.x, _selHero.TilePos.y, heroId, heroLevel, idx, atkRange);
                    }
                    else if (_troop.Occupy > 1)
                    {
                        if (_troop.orientation == TroopsEditor.Troops.TroopsOrientation.Troops_Horizontal)
                        {
                            //left right
                            dragUtils.RefreshAttackRange(_selHero.TilePos.x - (_troop.Occupy - 1) / 2, _selHero.TilePos.y, heroId, heroLevel, idx, atkRange);
                        }
                        else if (_troop.orientation == TroopsEditor.Troops.TroopsOrientation.Troops_Vertical)
                        {
                            // A vertical troop shifts y up by the same amount instead of shifting
                            // x down.
                            dragUtils.RefreshAttackRange(_selHero.TilePos.x, _selHero.TilePos.y + (_troop.Occupy - 1) / 2, heroId, heroLevel, idx, atkRange);
                        }
                    }
                }
            }
        }
	}
	
	private void Draging(){
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        RaycastHit[] hits = Physics.RaycastAll(ray);
        for (int j = 0; j < hits.Length; j++)
        {
            var hit = hits[j];
            MapTileHolder holder = hit.collider.GetComponent<MapTileHolder>();
            if (holder != null)
            {
                // Pairs are read as [row, column] offsets; the loop finds the smallest and largest
                // row offsets and which entries hold them, both searches starting from 0.
                List<int[]> listPosBlock = _selHero.GetPosBlock();
                // Holder indexes are row-major, index = x * DimensionY + y, so with DimensionY 5
                // index 12 is x 2, y 2.
                int x = holder.index / holder.mapData.DimensionY;
                int y = holder.index % holder.mapData.DimensionY;
                int minRowIndex = 0, maxRowIndex = 0, mixRowIndex = 0, maxRowIndex2 = 0;
                for (int i = 0; i < listPosBlock.Count; ++i)
                {
                    if (listPosBlock[i][0] < minRowIndex)
                    {
                        mixRowIndex = i;
                        minRowIndex = listPosBlock[i][0];
                    }
                    if (listPosBlock[i][0] > maxRowIndex)
                    {
                        maxRowIndex2 = i;
                        maxRowIndex = listPosBlock[i][0];
                    }
                }
                // If the shape would cross the first row, the target is clamped: its row becomes
                // minus the smallest row offset and its column is shifted back by that entry's
                // column offset.
                if (x + minRowIndex + indexOffset[0] < 0)
                {
                    lastIndex = (0 - listPosBlock[mixRowIndex][0]) * holder.mapData.DimensionY + y - listPosBlock[mixRowIndex][1];
                    MapTileHolder newHolder = holder.mapData.GetHolder(lastIndex);
                    dragUtils.DragMove(newHolder, hit.point - newHolder.transform.position);
                    return;
                }
                else if (x + maxRowIndex + indexOffset[0] > MapFight.Instance.mapDatas[MapFight.Instance.localPlayer.teamId].DimensionX - 1)
                {
                    lastIndex = (holder.mapData.DimensionX - 1 - listPosBlock[maxRowIndex2][0]) * holder.mapData.DimensionY + y - listPosBlock[maxRowIndex2][1];
                    MapTileHolder newHolder = holder.mapData.GetHolder(lastIndex);
                    dragUtils.DragMove(newHolder, hit.point - newHolder.transform.position);
                    return;
                }
                // Unclamped case: the pivot offset is added in index space, e.g. index 12 with
                // offset (-1,0) and DimensionY 5 gives 7.
                lastIndex = holder.index + indexOffset[0] * holder.mapData.DimensionY + indexOffset[1];
                MapTileHolder oldHolder = holder.mapData.GetHolder(lastIndex);
                dragUtils.DragMove(oldHolder, hit.point - oldHolder.transform.position);
                return;
            }
            else if (j == hits.Length - 1)
            {
                if (lastPos != Input.mousePosition && Mathf.Abs(lastPos.y - Input.mousePosition.y) > 50)
                {
                    if (lastPos.y - Input.mousePosition.y > 50)
                    {
                        if (lastIndex % MapFight.Instance.mapDatas[MapFight.Instance.localPlayer.teamId].DimensionY < MapFight.Instance.mapDatas[MapFight.Instance.localPlayer.teamId].DimensionY - 1)
                        {
                            lastIndex = lastIndex + 1;
                            MapTileHolder newHolder = MapFight.Instance.mapDatas[MapFight.Instance.localPlayer.teamId].GetHolder(lastIndex);
                            dragUtils.DragMove(newHolder, hit.point - newHolder.transform.position);
                        }
                    }
                    else if (lastPos.y - Input.mousePosition.y < -50)
                    {
                        if (lastIndex % MapFight.Instance.mapDatas[MapFight.Instance.localPlayer.teamId].DimensionY > 0)
                        {
                            lastIndex = lastIndex - 1;
                            MapTileHolder newHolder = MapFight.Instance.mapDatas[MapFight.Instance.localPlayer.teamId].GetHolder(lastIndex);
                            dragUtils.DragMove(newHolder, hit.point - newHolder.transform.position);
                        }
                    }
                    // lastPos only moves after a step of more than 50 pixels, so slow motion adds
                    // up until it crosses that threshold.
                    lastPos = Input.mousePosition;
                }
            }
        }
	}
	
	public virtual void SendAction(NetAction action)
	{
		// Actions are dropped while the controller is inactive.
		if (isActive)
		{
			action.pid = PID;
			Singleton<PendingActionManager>.Instance.SendPendingAction(action);
		}
	}

	public override void OnReceiveAction(NetAction action)
	{
		base.OnReceiveAction(action);
	}

	public void DragEnd(){
        if (_draging)
        {
            if (MapFight.Instance.isCachePause == false)
            {
                // Without a guide, the battle menu is always allowed to open.
                bool checkGuide = false;
                if (MapGuide.Instance != null)
                {
                    checkGuide = MapGuide.Instance.CheckFightCanStarUp();
                }
                else
                {
                    checkGuide = true;
                }
                FightView fightView = PresenterMgr.Instance.GetView("fight") as FightView;
                if (fightView != null && fightView.State == ViewState.Open)
                {
                    // The menu is shown with true only when it is hidden and the guide allows it;
                    // in every other case it is called with false.
                    if (!fightView.battleMenu.visible & checkGuide)
                    {
                        fightView.ShowBattleMenu(_selHero, true);
                    }
                    else
                    {
                        fightView.ShowBattleMenu(_selHero, false);
                    }
                }
            }
            else
            {
                // During the cache pause no menu is shown; the attack range preview is removed
                // instead.
                dragUtils.RemoveAttackRange();
            }

            // The DragUtils session is closed and the hero's drag state is cleared in both
            // branches.
            dragUtils.DragEnd();
            _draging = false;
            if (_selHero != null)
            {
                _selHero.ChangeDragState(false);
                _selHero = null;
            }
		}
	}
	
	public void DragCancel()
	{
		// Unlike DragEnd, this runs even when no drag is active and never shows a menu.
		dragUtils.CancelDrag();
		_draging = false;
		if (_selHero != null){
			_selHero.ChangeDragState(false);
			_selHero = null;
		}
	}
	
	public void DestorySelfHero(){
		// _selHero is null outside a drag, so this needs a drag in progress.
		_selHero.Die();
	}
}

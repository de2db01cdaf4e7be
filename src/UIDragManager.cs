/*
 * Drives dragging a card from FairyGUI onto a 3D battle map. StartDrag attaches an invisible
 * loader agent to GRoot, starts a FairyGUI drag on it, reads the card fields from the source's int
 * array and gives the local player a fresh DragUtils. Each drag move raycasts from the mouse into
 * the scene and moves the placement preview onto a tile, clamped to the map when the troop
 * footprint overflows. Drag end either sends onDrop to the nearest listening UI ancestor under the
 * touch or ends the map drag. A non-null agent parent marks a drag in progress for every entry
 * point.
 */
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;
using System;
using FairyGUI;

public class UIDragManager
{
    private static UIDragManager _inst;

    public static UIDragManager inst
    {
        get
        {
            if (_inst == null)
                _inst = new UIDragManager();
            return _inst;
        }
    }


    /// <summary>
    /// Created once and reused for every drag.
    /// </summary>
    private GLoader _agent;
    private object _sourceData;
    private GObject _source;
    private int holderIndex = -1;

    public UIDragManager()
    {
        _agent = (GLoader) UIObjectFactory.NewObject(ObjectType.Loader);
        _agent.gameObjectName = "DragItemAgent";
        _agent.SetHome(GRoot.inst);
        _agent.touchable = false;
        _agent.draggable = true;
        _agent.SetSize(100, 100);
        _agent.SetPivot(0.5f, 0.5f, true);
        _agent.align = AlignType.Center;
        _agent.verticalAlign = VertAlignType.Middle;
        _agent.sortingOrder = int.MaxValue;
        _agent.onDragEnd.Add(__dragEnd);
        _agent.onDragMove.Add(__dragMove);
    }

    public GLoader dragAgent
    {
        get { return _agent; }
    }

    public Rect? dragChangeBounds; //修改可拖动的范围

    GObject bottom;

    public void StartDrag(GObject source, string icon, object sourceData, GObject _bottom, int touchPointID = -1)
    {
        // Only one drag at a time; a call during a drag is ignored.
        if (_agent.parent != null) //如果已经在拖动中，不考虑重入问题了
            return;

        bottom = _bottom;
        _sourceData = sourceData;
        _source = source;

        _agent.url = icon;

        // The agent is shrunk and then hidden at 623; it only carries the drag events.
        _agent.SetScale(0.45f, 0.45f);

        GRoot.inst.AddChild(_agent);

        sGlobalDragStart = Stage.inst.GetTouchPosition(touchPointID);
        // The agent must start at the touch point before StartDrag(touchPointID), or it would
        // jump.
        _agent.xy = GRoot.inst.GlobalToLocal(sGlobalDragStart); //使用StartDrag(touchPointID)变更后，就一定要做这一步

        _agent.StartDrag(touchPointID);
        _agent.visible = false;

        // source.data must be an int array of at least six entries: [0] card id, [1] step, [2]
        // troops index, [3] level, [5] area id; [4] is not read.
        int[] tempInfo = ((int[]) (source.data));
        cardId = tempInfo[0];
        step = tempInfo[1];
        troopsIndex = tempInfo[2];
        level = tempInfo[3];
        areaId = tempInfo[5];

        // A new DragUtils per drag, shared with the local player; Cancel cancels it and drops it.
        dragUtils = new DragUtils(MapFight.Instance.localPlayer);
        MapFight.Instance.localPlayer.SetDragUtil(dragUtils);

        dragUtils.DragBegin(cardId, step, troopsIndex, areaId, level);

        SoundMgr.Instance.PlaySoundEffect(181007);
    }

    private int cardId;
    private int step;
    private int troopsIndex;
    private int level;
    private int areaId;

    /// <summary>
    /// Stops and detaches the agent if a drag is running, then cancels the map-side drag; _source
    /// is left as is.
    /// </summary>
    public void Cancel()
    {
        if (_agent.parent != null)
        {
            _agent.StopDrag();
            GRoot.inst.RemoveChild(_agent);
            _sourceData = null;
        }

        if (dragUtils != null)
        {
            dragUtils.CancelDrag();
            dragUtils = null;
        }
    }

    void __dragEnd(EventContext evt)
    {
        // An agent with no parent means Cancel already ran.
        if (_agent.parent == null) //cancelled
            return;

        if (MapFight.Instance.localPlayer.isDestroyed)
        {
            return;
        }

        GRoot.inst.RemoveChild(_agent);

        // Copied to locals and cleared before dispatch, so the handler gets the values while the
        // manager's fields are already reset.
        object sourceData = _sourceData;
        GObject source = _source;
        _sourceData = null;
        _source = null;
        // Walks up from the touch target; the first object with an onDrop listener takes the drop,
        // and the map drag end below runs only when none does.
        for (GObject obj = GRoot.inst.touchTarget; obj != null; obj = obj.parent)
        {
            if (obj.hasEventListeners("onDrop"))
            {
                obj.RequestFocus();

                obj.DispatchEvent("onDrop", sourceData, source);
                return;
            }
        }

        MapFight.Instance.localPlayer._controller.Drag.RemoveAttackRange();
        MapFight.Instance.localPlayer._controller.Drag.DragEnd();
    }

    void __dragMove(EventContext context)
    {
        if (_agent.parent == null) //cancelled
            return;
        if (MapFight.Instance.localPlayer.isDestroyed)
        {
            return;
        }

        // Uses the mouse position, not the touch point from the event.
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        //射线是否跟模型碰撞
        RaycastHit[] rayHits = Physics.RaycastAll(ray);
        if (rayHits.Length > 0)
        {
            // The first hit carrying a MapTileHolder wins. If none does, the last hit's point is
            // snapped to the nearest tile of the local team's map at height 0.8.
            for (int i = 0; i < rayHits.Length; i++)
            {
                RaycastHit rayHit = rayHits[i];
                MapTileHolder holder = rayHit.collider.GetComponent<MapTileHolder>();
                if (holder != null)
                {
                    FightView fightView = PresenterMgr.Instance.GetView("fight") as FightView;
                    if (fightView != null)
                    {
                        if (fightView.State == ViewState.Open)
                        {
                            fightView.HideCardInfoTips();
                        }
                    }

                    // Skill cards follow the cursor on the hovered tile with no footprint check.
                    if (GameUtil.GetSubType(cardId) == DXSubType.Skill)
                    {
                        dragUtils.DragMove(holder, rayHit.point - holder.transform.position);
                        holderIndex = holder.index;
                        break;
                    }
                    else
                    {
                        int line = holder.mapData.DimensionY;
                        int tank = holder.mapData.DimensionX;
                        int rowIndex = Mathf.FloorToInt(holder.index / line);
                        int columnIndex = holder.index % line;
                        Vector2Int offset =
                            Data.GetTroopByQueue(cardId, step, troopsIndex).GetTroopsOffset();
                        bool isAllOut = false;
                        List<Vector2Int> troopsInfo = Data.GetTroopsInfo(cardId, troopsIndex);
                        // The placement counts as out of bounds if the offset anchor or any
                        // footprint cell is out of bounds for the local team.
                        if (MapFight.Instance.localPlayer._controller.Drag.IsOutOfBound(
                            rowIndex + offset.x, columnIndex + offset.y, MapFight.Instance.localPlayer.teamId))
                        {
                            isAllOut = true;
                        }
                        else
                        {
                            if (troopsInfo != null && troopsInfo.Count > 0)
                            {
                                for (int k = 0; k < troopsInfo.Count; k++)
                                {   
                                    if (MapFight.Instance.localPlayer._controller.Drag.IsOutOfBound(rowIndex + offset.x + troopsInfo[k].x,
                                        columnIndex + offset.y + troopsInfo[k].y,
                                        MapFight.Instance.localPlayer.teamId))
                                    {
                                        isAllOut = true;
                                        break;
                                    }
                                }
                            }
                        }

                        Vector3 pos;
                        int val, j;

                        if (isAllOut == false)
                        {
                            int coordinate = (rowIndex+offset.x)*line+(columnIndex+offset.y);
                            coordinate = dragUtils.GetPovitPoint(coordinate, cardId, step, troopsIndex);
                            MapTileHolder its = holder.mapData.GetHolder(coordinate);
                            dragUtils.DragMove(its, rayHit.point - its.transform.position - new Vector3(offset.x, 0, offset.y));
                            holderIndex = coordinate;
                        }
                        //没有选中的时候
                        else
                        {
                            // A cell past an edge sets the row or column itself to that edge
                            // index, e.g. tank 8, row 7 and offset.x 1 give 8 > 7, so the row
                            // becomes 7. With no footprint data the hovered tile is used as is.
                            pos = holder.transform.position;
                            for (j = 0; troopsInfo != null && j < troopsInfo.Count; j++)
                            {
                                if (rowIndex + offset.x + troopsInfo[j].x < 0)
                                {
                                    rowIndex = 0;
                                }

                                if (rowIndex + offset.x + troopsInfo[j].x > tank - 1)
                                {
                                    rowIndex = tank - 1;
                                }

                                if (columnIndex + offset.y + troopsInfo[j].y < 0)
                                {
                                    columnIndex = 0;
                                }

                                if (columnIndex + offset.y + troopsInfo[j].y > line - 1)
                                {
                                    columnIndex = line - 1;
                                }
                            }

                            val = rowIndex * line + columnIndex;

                            dragUtils.DragMoveOverScene(holder.mapData.GetHolder(val),
                                new Vector3(pos.x + offset.x, pos.y, pos.z - offset.y));
                            holderIndex = val;
                        }
                    }

                    break;
                }
                else
                {
                    if (i == rayHits.Length - 1)
                    {
                        //描点
                        MapTileHolder holded = MapFight.Instance.mapDatas[MapFight.Instance.localPlayer.teamId]
                            .GetNeareastTile(rayHit.point);
                        
                        Vector3 rp = rayHit.point;
                        rp.y = 0.8f;
                        dragUtils.DragMoveOverScene(holded, rp);
                    }
                }
            }
        }

        // The preview shows by default but is hidden, with the arrow line, while the touch is over
        // a UI object that accepts drops.
        dragUtils.PlaceHeroShow(true);
        for (GObject obj = GRoot.inst.touchTarget; obj != null; obj = obj.parent)
        {
            if (obj.hasEventListeners("onDrop"))
            {
                MapFight.Instance.arrowCurve.ShowOrHideLine(false);

                dragUtils.PlaceHeroShow(false);
                return;
            }
        }
    }

    private DragUtils dragUtils;

    /// <summary>
    /// Static and overwritten at every StartDrag.
    /// </summary>
    static Vector2 sGlobalDragStart = new Vector2();
}

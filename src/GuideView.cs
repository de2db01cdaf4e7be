/*
 * Shows a tutorial overlay: it lines up a highlight rectangle and a mask over one target element,
 * and it adds guide components, finger animations and controller states described by string
 * parameters. Opening the view runs InitUiFocusTarget and then ParseParam. FocusOnTarget can store
 * a target before or after the view opens, and it lines the highlight up at once when the root
 * component exists. UpdateView lines it up again in any frame where the target has moved.
 * ClickNextGuide is attached to the target and to an added component's "n3" button; it resets the
 * shape and passes control to GuideManager for the next step.
 */
using UnityEngine;
using FairyGUI;

public class GuideView : BaseView
{
    /// <summary>
    /// The target element, its guide settings and its world position at the last alignment.
    /// UpdateView compares the current position with focusLastPos to detect movement.
    /// </summary>
    private GObject focusObj;
    private GuideParam focusParam;
    private Vector3 focusLastPos;
    /// <summary>
    /// The one guide component added to the root component; each "component" entry replaces it.
    /// </summary>
    private GComponent addCom;
    private GuidePresent _present;

    public GuideView(string name) : base(name)
    {
    }

    public override bool Init(string name, Presenter pre)
    {
        _present = pre as GuidePresent;
        InitOnce();
        return base.Init(name, pre);
    }

    private void InitOnce()
    {
        this.ViewOpenEvent += OnViewOpen;
        this.ViewCloseEvent += OnViewClose;
    }

    private void OnViewOpen(BaseView v)
    {
        this.Init();
    }

    private void OnViewClose(BaseView v)
    {
        // The focus is cleared on close, so a later open without FocusOnTarget falls back to shape
        // index 0. addCom is disposed and the field is set to null.
        focusObj = null;
        focusParam = null;
        if (addCom != null)
        {
            FGUIComp.RemoveChild(addCom);
            addCom.Dispose();
            addCom = null;
        }
    }

    private void Init()
    {
        InitUiFocusTarget();
        ParseParam();
    }

    private void ParseParam()
    {
        // Each entry has the form "key:value" and is handled in array order. A "component" entry
        // must come before any "finger" or type-1 "controller" entry that uses the added
        // component. Entries with other keys are ignored.
        string[] paraArray = Param as string[];
        if (paraArray == null || paraArray.Length == 0)
        {
            return;
        }
        string[] subArray = null;
        foreach (string para in paraArray)
        {
            subArray = para.Split(':');
            if (subArray[0].Equals("component"))
            {
                AddNewComponent(subArray[1]);
            }
            else if (subArray[0].Equals("finger"))
            {
                AddFingerTween(subArray[1]);
            }
            else if (subArray[0].Equals("controller"))
            {
                SetController(subArray[1]);
            }
        }
    }

    /// <summary>
    /// 添加新的指引组件
    /// </summary>
    private void AddNewComponent(object va)
    {
        string url = va.ToString();
        if (string.IsNullOrEmpty(url)) //如果传的组件为空，则只销毁上一个组件，用于非弹窗引导的接续的引导
        {
            if (addCom != null)
            {
                FGUIComp.RemoveChild(addCom);
                addCom.Dispose();
                addCom = null;
            }
            return;
        }
        // The new component is created before the old one is disposed, and it then takes the old
        // one's place as the root's added child.
        var _addCom = UIPackage.CreateObject("Guide", url);
        if (addCom != null)
        {
            FGUIComp.RemoveChild(addCom);
            addCom.Dispose();
        }
        addCom = _addCom.asCom;
        FGUIComp.AddChild(_addCom);
        addCom.MakeFullScreen();

        // The continue button "n3" is looked up inside child "n0" when "n0" exists, and otherwise
        // directly on the added component. If no button is found, no click handler is attached.
        var goBtn = addCom.GetChild("n0");
        if (goBtn != null)
        {
            var btn = goBtn.asCom.GetChild("n3");
            if (btn != null)
            {
                btn.onClick.Add(ClickNextGuide);
            }
        }
        else
        {
            var btn = addCom.GetChild("n3");
            if (btn != null)
            {
                btn.onClick.Add(ClickNextGuide);
            }
        }
    }

    /// <summary>
    /// 添加引导提示手指动画
    /// 字符串为手指原本位置id,手指目标位置id，移动时间
    /// 比如：0,101,1
    /// 地图id为1开头，卡牌id为10000001开头，敌人id为2开头
    /// </summary>
    /// <param name="index">Index.</param>
    private void AddFingerTween(object index)
    {
        if (addCom == null) return;
        // The value is "startId,endId,seconds"; int.Parse throws if a part is not a number.
        var posArray = index.ToString().Split(',');
        var startId = int.Parse(posArray[0]);
        var endId = int.Parse(posArray[1]);
        var time = int.Parse(posArray[2]);
        var fingerTweenCom = addCom.GetChild("n2");

        if (MapGuide.Instance == null) return;

        // Half the finger's size is subtracted so that its centre, not its top-left corner, lands
        // on the point. A 100x80 finger is shifted by (50,40).
        const float fingerOffset = 0.5f;
        var fingerOffsetV2 = fingerTweenCom.size * fingerOffset;
        if (startId < 1000)
        {
            var targetPos = MapGuide.Instance.mapDatas[0].GetTileCenter(startId);
            var screenPos = Camera.main.WorldToScreenPoint(targetPos);
            // Unity screen coordinates start at the bottom left and FairyGUI's at the top left, so
            // y is flipped before converting to root-local coordinates.
            screenPos.y = Screen.height - screenPos.y;
            var startPos = GRoot.inst.GlobalToLocal(screenPos);

            fingerTweenCom.SetPosition(startPos.x - fingerOffsetV2.x, startPos.y - fingerOffsetV2.y, fingerTweenCom.position.z);
        }
        else if (startId > 10000000 && startId < 20000000) //类型为卡牌
        {
            BaseView fightV = PresenterMgr.Instance.GetPresenter<FightPresent>("fight").GetView("fight");
            if (fightV == null) return;
            var card = (fightV as FightView).GetCardCompById(startId);
            if (card == null) return;
            fingerTweenCom.position = card.position;
        }


        // A start id in neither range leaves the finger where it already is. The end point is
        // always read as a tile on the first map.
        var targetEnd = MapGuide.Instance.mapDatas[0].GetTileCenter(endId);
        var endScreenPos = Camera.main.WorldToScreenPoint(targetEnd);
        endScreenPos.y = Screen.height - endScreenPos.y;
        Vector2 endPos = GRoot.inst.GlobalToLocal(endScreenPos);
        // A repeat count of -1 loops forever. With yoyo set to false, each loop starts again from
        // the start position.
        fingerTweenCom.TweenMove(new Vector2(endPos.x - fingerOffsetV2.x, endPos.y - fingerOffsetV2.y), time).
        SetRepeat(-1, false);
    }

    /// <summary>
    /// 设置组件controller
    /// 字符串为是原本组件还说新增组件, 类型索引, 选中索引
    /// 比如：0，shape,1
    /// 类型索引：0原本组件，1添加组件
    /// </summary>
    /// <param name="obj">Obj.</param>
    private void SetController(object obj)
    {
        if (FGUIComp == null) return;
        // The value is "target,controllerName,index". Target 0 is the view's root component and
        // any other number is the added component.
        var array = obj.ToString().Split(',');
        var type = int.Parse(array[0]);
        var name = array[1];
        var select = int.Parse(array[2]);
        if (type == 0)
        {
            FGUIComp.GetController(name).SetSelectedIndex(select);
        }
        else
        {
            addCom.GetController(name).SetSelectedIndex(select);
        }
    }

    /// <summary>
    /// 指定元素聚光焦点并显示指引
    /// </summary>
    /// <param name="obj">GObject.</param>
    /// <param name="gp">Gp.</param>
    public void FocusOnTarget(GObject obj, GuideParam gp)
    {
        // The focus is stored even when the root component does not exist yet; OnViewOpen lines it
        // up later.
        focusObj = obj;
        focusParam = gp;
        // ClickNextGuide removes this handler again after it moves the guide forward.
        obj.onClick.Add(ClickNextGuide);
        if (FGUIComp == null) return;
        InitUiFocusTarget();
    }

    private void InitUiFocusTarget()
    {
        // Without a complete focus, the shape controller falls back to index 0.
        if (focusObj == null || focusParam == null || FGUIComp == null)
        {
            FGUIComp.GetController("shape").SetSelectedIndex(0);
            return;
        }
        // focusParam.shape picks the mask shape page before the rectangle and mask are positioned.
        FGUIComp.GetController("shape").SetSelectedIndex(focusParam.shape);
        var focusMask = FGUIComp.GetChild("n7");
        var focusRect = FGUIComp.GetChild("RectMask").asCom.GetChild("Rect");

        focusRect.SetSize(focusObj.size.x, focusObj.size.y);

        float hOffset = 0, vOffset = 0;
        // List items are offset by the list's margin and alignment offset, which are added to the
        // transformed position.
        if (focusObj.parent.asList != null)
        {
            hOffset = focusObj.parent.asList.margin.left + focusObj.parent.asList._alignOffset.x;
            vOffset = focusObj.parent.asList.margin.top + focusObj.parent.asList._alignOffset.y;
        }
        Vector2 leftTopPos = focusObj.parent.TransformPoint(focusObj.position, FGUIComp);
        focusRect.position = new Vector2(leftTopPos.x + hOffset, leftTopPos.y + vOffset);

        // The mask "n7" is centred on the rectangle. A rectangle at (100,200) sized 60x40 puts the
        // mask at (130,220).
        focusMask.SetPosition(focusRect.position.x + focusRect.size.x * 0.5f,
                              focusRect.position.y + focusRect.size.y * 0.5f, 0);
        // The position is recorded in world space so that UpdateView can detect movement, for
        // example from scrolling.
        focusLastPos = focusObj.displayObject.gameObject.transform.position;
    }

    private void ClickNextGuide()
    {
        // The shape goes back to index 0 before GuideManager moves on to the next step.
        FGUIComp.GetController("shape").SetSelectedIndex(0);
        if (focusObj != null)
        {
            focusObj.onClick.Remove(ClickNextGuide);
        }
        GuideManager.Instance.NextGuide();
    }

    /// <summary>
    /// 该引导遮罩是否需要点击事件
    /// </summary>
    public bool isClickGuideMask(GObject obj)
    {
        // Returns true when the object is this view's root component, matched by game object name.
        return obj.gameObjectName.Equals(FGUIComp.gameObjectName);
    }

    public override void UpdateView(float deltatime)
    {
        base.UpdateView(deltatime);
        // InitUiFocusTarget is called again only in frames where the target's world position
        // differs from the last aligned one.
        if(FGUIComp != null && focusObj != null && !focusLastPos.Equals(focusObj.displayObject.gameObject.transform.position))
        {
            InitUiFocusTarget();
        }
    }
}

/*
 * Turns UGUI pointer, selection and drag callbacks into per-object delegate fields. Get attaches
 * the component or reuses the existing one, makes the graphic receive raycasts and remembers any
 * enclosing ScrollRect. Inside a ScrollRect, drag events are passed on to that ScrollRect so the
 * list still scrolls, and clicks that arrive during a drag are dropped.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// UGUI事件管理类
/// </summary>
public class EventTriggerListener : EventTrigger {
    #region delegate type
    public delegate void BoolDelegate(GameObject go, bool isValue);
    public delegate void EventDelegate(GameObject go, PointerEventData data);
    public delegate void FloatDelegate(GameObject go, float fValue);
    public delegate void IntDelegate(GameObject go, int iIndex);
    public delegate void StringDelegate(GameObject go, string strValue);
    public delegate void VectorDelegate(GameObject go, Vector2 delta);
    public delegate void VoidDelegate(GameObject go);
    #endregion

    public VoidDelegate onClick;                        //单击事件
    public EventDelegate onClickData;                   //单击事件携带数据

    public VoidDelegate onDown;                         //按下事件
    public VoidDelegate onEnter;                        //进入事件
    public VoidDelegate onExit;                         //退出事件
    public EventDelegate onUp;                          //按下后松开事件

    public VoidDelegate onSelect;                       //选中事件
    public VoidDelegate onUpdateSelect;                 //选择事件

    public VectorDelegate onBeginDrag;                  //开始拖动事件
    public VectorDelegate onDrag;                       //拖动中事件
    public VectorDelegate onEndDrag;                    //拖动结束事件
    public VoidDelegate onDrop;                         //放下事件

    /// <summary>
    /// Set only in Get; once true it stays true for the life of the component.
    /// </summary>
    bool _inScrollRect;
    ScrollRect sr;

    /// <summary>
    /// 获取或者添加监听
    /// </summary>
    /// <param name="go"></param>
    /// <returns></returns>
    static public EventTriggerListener Get(GameObject go, bool sendDragMsgUpward = false) {
        // Without raycastTarget the graphic would get no pointer events.
        MaskableGraphic maskableGraphic = go.GetComponent<MaskableGraphic>();
        if (maskableGraphic != null) {
            maskableGraphic.raycastTarget = true;
        }

        // Reusing the component means repeated Get calls return the same listener and keep
        // delegates assigned earlier.
        EventTriggerListener listener = go.GetComponent<EventTriggerListener>();
        if (listener == null) {
            listener = go.AddComponent<EventTriggerListener>();
        }

        // GetComponentInParent also checks the object itself, not only its ancestors.
        listener.sr = go.GetComponentInParent<ScrollRect>();
        if (listener.sr != null) {
            listener._inScrollRect = true;
        }
        return listener;
    }

    /// <summary>
    /// Inside a ScrollRect, a click during a drag returns from the first block, which also skips
    /// onClickData.
    /// </summary>
    public override void OnPointerClick(PointerEventData eventData) {
        if (onClick != null) {
            if (_inScrollRect) {
                //触发点击的前提：没拖动 或 没启动inertia
                if (eventData.dragging) {
                    return;
                }
            }
            onClick(gameObject);
        }

        if (onClickData != null) {
            if (_inScrollRect) {
                //触发点击的前提：没拖动 或 没启动inertia
                if (eventData.dragging) {
                    return;
                }
            }
            onClickData(gameObject, eventData);
        }
    }

    /// <summary>
    /// Each handler only forwards to its delegate when one is assigned.
    /// </summary>
    public override void OnPointerDown(PointerEventData eventData) {
        if (onDown != null)
            onDown(gameObject);
    }

    public override void OnPointerEnter(PointerEventData eventData) {
        if (onEnter != null)
            onEnter(gameObject);
    }

    public override void OnPointerExit(PointerEventData eventData) {
        if (onExit != null)
            onExit(gameObject);
    }

    public override void OnPointerUp(PointerEventData eventData) {
        if (onUp != null)
            onUp(gameObject, eventData);
    }

    public override void OnSelect(BaseEventData eventBaseData) {
        if (onSelect != null)
            onSelect(gameObject);
    }

    public override void OnUpdateSelected(BaseEventData eventBaseData) {
        if (onUpdateSelect != null)
            onUpdateSelect(gameObject);
    }

    /// <summary>
    /// This component takes the drag events, so the parent ScrollRect would not receive them;
    /// passing them on keeps scrolling working.
    /// </summary>
    public override void OnBeginDrag(PointerEventData eventData) {
        if (sr != null) {
            sr.OnBeginDrag(eventData);
        }

        if (onBeginDrag != null)
            onBeginDrag(gameObject, eventData.position);
    }

    public override void OnDrag(PointerEventData eventData) {
        if (sr != null) {
            sr.OnDrag(eventData);
        }

        if (onDrag != null) {
            eventData.eligibleForClick = false;//防止拖动超出边界时UGUI自动执行点击，导致拖动中物体跳回原处
            onDrag(gameObject, eventData.delta);
        }
    }

    /// <summary>
    /// The ScrollRect is told the drag ended before the delegate runs.
    /// </summary>
    public override void OnEndDrag(PointerEventData eventData) {
        if (sr != null) {
            sr.OnEndDrag(eventData);
        }

        if (onEndDrag != null)
            onEndDrag(gameObject, eventData.position);
    }
}

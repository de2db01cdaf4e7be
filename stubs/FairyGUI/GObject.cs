// Stand-in for FairyGUI.GObject (FairyGUI): the base of every UI object — name, data, position/size/scale/pivot,
// visible/touchable/grayed/alpha, sortingOrder, events, coordinate conversion, drag, Dispose; plus the members of the
// game's FairyGUI fork (baseUserData, guideParam).
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace FairyGUI
{
    public class GObject
    {
        internal float m_X, m_Y, m_Z, m_Width, m_Height;
        float m_ScaleX = 1f, m_ScaleY = 1f, m_PivotX, m_PivotY;
        bool m_PivotAsAnchor;
        bool m_Visible = true;
        int m_SortingOrder;
        string m_Name = "", m_GameObjectName;
        DisplayObject m_DisplayObject;
        readonly Dictionary<string, EventListener> m_Listeners = new Dictionary<string, EventListener>();

        public object data;
        public bool touchable = true;
        /// <summary>
        /// grayed and alpha are plain fields here that change nothing drawn, unlike FairyGUI, where
        /// setting them updates the display object.
        /// </summary>
        public bool grayed;
        public float alpha = 1f;
        public bool draggable;
        public string baseUserData;
        public List<GuideParam> guideParam;

        public GComponent parent { get; internal set; }
        internal GGroup group { get; set; }
        public bool isDisposed { get; private set; }
        internal GObject home { get; private set; }

        public string name
        {
            get { return m_Name; }
            set { m_Name = value ?? ""; }
        }

        public string gameObjectName
        {
            get { return m_DisplayObject != null && m_DisplayObject.created ? displayObject.gameObject.name : m_GameObjectName ?? m_Name; }
            set
            {
                m_GameObjectName = value;
                if (m_DisplayObject != null && m_DisplayObject.created)
                    m_DisplayObject.gameObject.name = value;
            }
        }

        public DisplayObject displayObject
        {
            get
            {
                if (m_DisplayObject == null)
                    m_DisplayObject = new DisplayObject(this);
                return m_DisplayObject;
            }
        }

        public virtual string text
        {
            get { return null; }
            set { }
        }

        public virtual string icon
        {
            get { return null; }
            set { }
        }

        public bool visible
        {
            get { return m_Visible; }
            set
            {
                m_Visible = value;
                if (m_DisplayObject != null && m_DisplayObject.created)
                    m_DisplayObject.gameObject.SetActive(value);
            }
        }

        // Visible itself and through its group.
        internal bool shown
        {
            get { return m_Visible && (group == null || group.shown); }
        }

        internal bool onStage
        {
            get
            {
                GObject o = this;
                while (o.parent != null)
                    o = o.parent;
                return o is GRoot;
            }
        }

        public int sortingOrder
        {
            get { return m_SortingOrder; }
            // Any value is kept here, including a negative one, unlike FairyGUI, which raises a
            // negative order to 0.
            set
            {
                m_SortingOrder = value;
                parent?.ChildSortingChanged(this);
            }
        }

        public void SetXY(float xv, float yv)
        {
            SetPosition(xv, yv, m_Z);
        }

        public float z
        {
            get { return m_Z; }
            set { SetPosition(m_X, m_Y, value); }
        }

        public Vector2 xy
        {
            get { return new Vector2(m_X, m_Y); }
            set { SetPosition(value.x, value.y, m_Z); }
        }

        public Vector3 position
        {
            get { return new Vector3(m_X, m_Y, m_Z); }
            set { SetPosition(value.x, value.y, value.z); }
        }

        public void SetPosition(float xv, float yv, float zv)
        {
            m_X = xv;
            m_Y = yv;
            m_Z = zv;
            if (m_DisplayObject != null && m_DisplayObject.created)
                m_DisplayObject.SyncPosition();
        }

        public float width
        {
            get { return m_Width; }
            set { SetSize(value, m_Height); }
        }

        public float height
        {
            get { return m_Height; }
            set { SetSize(m_Width, value); }
        }

        public Vector2 size
        {
            get { return new Vector2(m_Width, m_Height); }
        }

        /// <summary>
        /// Only stores the size here: there is no minimum or maximum, no relation update and no
        /// onSizeChanged event, unlike FairyGUI.
        /// </summary>
        public virtual void SetSize(float wv, float hv)
        {
            m_Width = wv;
            m_Height = hv;
        }

        public Vector2 scale
        {
            get { return new Vector2(m_ScaleX, m_ScaleY); }
            set { SetScale(value.x, value.y); }
        }

        /// <summary>
        /// Only stores the scale, which LocalToParent and ParentToLocal use. Unlike FairyGUI, no
        /// display object is scaled.
        /// </summary>
        public void SetScale(float sx, float sy)
        {
            m_ScaleX = sx;
            m_ScaleY = sy;
        }

        public Vector2 pivot
        {
            get { return new Vector2(m_PivotX, m_PivotY); }
            set { SetPivot(value.x, value.y, m_PivotAsAnchor); }
        }

        public void SetPivot(float xv, float yv, bool asAnchor)
        {
            m_PivotX = xv;
            m_PivotY = yv;
            m_PivotAsAnchor = asAnchor;
        }

        public void SetHome(GObject obj)
        {
            home = obj;
        }

        // Takes the size of GRoot.
        public void MakeFullScreen()
        {
            SetSize(GRoot.inst.width, GRoot.inst.height);
        }

        public GComponent asCom { get { return this as GComponent; } }
        public GButton asButton { get { return this as GButton; } }
        public GTextField asTextField { get { return this as GTextField; } }
        public GLoader asLoader { get { return this as GLoader; } }
        public GList asList { get { return this as GList; } }
        public GProgressBar asProgress { get { return this as GProgressBar; } }
        public GGraph asGraph { get { return this as GGraph; } }
        public GGroup asGroup { get { return this as GGroup; } }
        public GImage asImage { get { return this as GImage; } }

        public EventListener onClick { get { return GetListener("onClick"); } }
        public EventListener onTouchBegin { get { return GetListener("onTouchBegin"); } }
        public EventListener onTouchEnd { get { return GetListener("onTouchEnd"); } }
        public EventListener onDragStart { get { return GetListener("onDragStart"); } }
        public EventListener onDragMove { get { return GetListener("onDragMove"); } }
        public EventListener onDragEnd { get { return GetListener("onDragEnd"); } }
        public EventListener onDrop { get { return GetListener("onDrop"); } }
        public EventListener onRemovedFromStage { get { return GetListener("onRemovedFromStage"); } }

        EventListener GetListener(string type)
        {
            if (!m_Listeners.TryGetValue(type, out EventListener listener))
            {
                listener = new EventListener(this);
                m_Listeners[type] = listener;
            }
            return listener;
        }

        public bool hasEventListeners(string type)
        {
            return m_Listeners.TryGetValue(type, out EventListener listener) && !listener.isEmpty;
        }

        // Calls this object's listeners of the event; returns whether one of them prevented the default action.
        public bool DispatchEvent(string type, object eventData, object initiator)
        {
            return m_Listeners.TryGetValue(type, out EventListener listener) && listener.Invoke(eventData, Stage.inst.CurrentInput());
        }

        internal bool DispatchEvent(string type, object eventData, InputEvent input)
        {
            return m_Listeners.TryGetValue(type, out EventListener listener) && listener.Invoke(eventData, input);
        }

        // There is no keyboard, so focus has no effect here.
        public void RequestFocus()
        {
        }

        // What a click that reached this object does before the listeners run (buttons change state, lists select).
        internal virtual void OnClickPassing(GObject fromChild)
        {
        }

        /// <summary>
        /// touchId is ignored here, unlike FairyGUI, which drags with that touch.
        /// </summary>
        public void StartDrag(int touchId)
        {
            Stage.inst.StartDragging(this);
        }

        public void StopDrag()
        {
            Stage.inst.StopDragging(this);
        }

        public GTweener TweenMove(Vector2 endValue, float duration)
        {
            return GTween.To(xy, endValue, duration).SetTarget(this).OnUpdate(t => xy = t.value.vec2);
        }

        internal Vector2 LocalToGlobal(Vector2 pt)
        {
            for (GObject o = this; o != null; o = o.parent)
                pt = o.LocalToParent(pt);
            return pt;
        }

        public Vector2 GlobalToLocal(Vector2 pt)
        {
            var chain = new List<GObject>();
            for (GObject o = this; o != null; o = o.parent)
                chain.Add(o);
            for (int i = chain.Count - 1; i >= 0; i--)
                pt = chain[i].ParentToLocal(pt);
            return pt;
        }

        // Converts a point of this object's space into targetSpace's space.
        public Vector2 TransformPoint(Vector2 pt, GObject targetSpace)
        {
            return targetSpace.GlobalToLocal(LocalToGlobal(pt));
        }

        Vector2 LocalToParent(Vector2 pt)
        {
            float px = m_PivotX * m_Width, py = m_PivotY * m_Height;
            float xv = (pt.x - px) * m_ScaleX + px + m_X, yv = (pt.y - py) * m_ScaleY + py + m_Y;
            return m_PivotAsAnchor ? new Vector2(xv - px, yv - py) : new Vector2(xv, yv);
        }

        Vector2 ParentToLocal(Vector2 pt)
        {
            float px = m_PivotX * m_Width, py = m_PivotY * m_Height;
            float xv = pt.x - m_X - px, yv = pt.y - m_Y - py;
            if (m_PivotAsAnchor)
            {
                xv += px;
                yv += py;
            }
            return new Vector2((m_ScaleX == 0f ? 0f : xv / m_ScaleX) + px, (m_ScaleY == 0f ? 0f : yv / m_ScaleY) + py);
        }

        internal bool Contains(Vector2 globalPt)
        {
            Vector2 p = GlobalToLocal(globalPt);
            return p.x >= 0f && p.y >= 0f && p.x < m_Width && p.y < m_Height;
        }

        // The topmost shown, touchable object under a global point, or null.
        internal virtual GObject HitTest(Vector2 globalPt)
        {
            return shown && touchable && Contains(globalPt) ? this : null;
        }

        public void RemoveFromParent()
        {
            parent?.RemoveChild(this);
        }

        public virtual void Dispose()
        {
            if (isDisposed)
                return;
            RemoveFromParent();
            isDisposed = true;
            Stage.inst.StopDragging(this);
            DisposeContent();
            m_DisplayObject?.Destroy();
        }

        internal virtual void DisposeContent()
        {
        }

        internal virtual void NotifyRemovedFromStage()
        {
            DispatchEvent("onRemovedFromStage", null, (InputEvent)null);
        }

        // Applies the properties of a package description entry (see UIPackage.cs).
        internal virtual void Setup(JObject j)
        {
            if (j["name"] != null)
                name = (string)j["name"];
            if (j["size"] is JArray s)
                SetSize((float)s[0], (float)s[1]);
            if (j["xy"] is JArray p)
                SetPosition((float)p[0], (float)p[1], 0f);
            if (j["pivot"] is JArray pv)
                SetPivot((float)pv[0], (float)pv[1], (bool?)j["pivotAsAnchor"] ?? false);
            if (j["scale"] is JArray sc)
                SetScale((float)sc[0], (float)sc[1]);
            if (j["visible"] != null)
                visible = (bool)j["visible"];
            if (j["touchable"] != null)
                touchable = (bool)j["touchable"];
            if (j["grayed"] != null)
                grayed = (bool)j["grayed"];
            if (j["alpha"] != null)
                alpha = (float)j["alpha"];
            if (j["draggable"] != null)
                draggable = (bool)j["draggable"];
            if (j["sortingOrder"] != null)
                sortingOrder = (int)j["sortingOrder"];
            if (j["data"] != null)
                data = j["data"].Type == JTokenType.Integer ? (object)(int)j["data"] : (string)j["data"];
            if (j["userData"] != null)
                baseUserData = (string)j["userData"];
            if (j["text"] != null)
                text = (string)j["text"];
            if (j["icon"] != null)
                icon = (string)j["icon"];
        }

        // Stand-in only, for the host: a full tap on this object (touch begin, touch end, click). Returns false when
        // the object cannot be touched now (hidden, not touchable, not on the stage).
        public bool SimulateClick()
        {
            return Stage.inst.SimulateTouchBegin(this) && Stage.inst.SimulateTouchEnd();
        }
    }
}

// Stand-in for FairyGUI.Stage and FairyGUI.GRoot (FairyGUI): the stage keeps the touch state and runs the per-frame
// work (transitions, tweens, long presses) from a MonoBehaviour on a hidden "Stage" GameObject; GRoot is the top
// component that holds what is shown. Touches come from the host through the SimulateTouch* methods.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FairyGUI
{
    public class Stage
    {
        // FairyGUI's default distance in pixels before a press on a draggable object becomes a drag.
        const float DragSensitivity = 10f;

        class Ticker : MonoBehaviour
        {
            void Update()
            {
                inst.Tick(Time.unscaledDeltaTime);
            }
        }

        static Stage s_Inst;
        readonly List<Func<float, bool>> m_Tickers = new List<Func<float, bool>>();
        GameObject m_GameObject;
        Vector2 m_TouchPos, m_BeginPos, m_DragTouchStart, m_DragObjStart;
        GObject m_Target, m_DragCandidate, m_Dragging;
        bool m_Touching, m_Moved, m_DragStarted, m_ClickCancelled;

        public static Stage inst
        {
            get
            {
                if (s_Inst == null)
                    s_Inst = new Stage();
                if (!s_Inst.m_GameObject)
                {
                    s_Inst.m_GameObject = new GameObject("Stage");
                    UnityEngine.Object.DontDestroyOnLoad(s_Inst.m_GameObject);
                    s_Inst.m_GameObject.AddComponent<Ticker>();
                }
                return s_Inst;
            }
        }

        internal GameObject gameObject
        {
            get { return m_GameObject; }
        }

        public Vector2 GetTouchPosition(int touchId)
        {
            return m_TouchPos;
        }

        // The click that would end the current touch does not happen.
        public void CancelClick(int touchId)
        {
            m_ClickCancelled = true;
        }

        // The object the touch started on until it moves, then the object under the touch point.
        internal GObject touchTarget
        {
            get { return m_Touching && !m_Moved ? m_Target : GRoot.inst.HitTest(m_TouchPos); }
        }

        internal InputEvent CurrentInput()
        {
            return new InputEvent { touchId = 0, position = m_TouchPos };
        }

        // Stand-in only, for the host: a finger goes down on this object (at its centre), if it can be touched now.
        public bool SimulateTouchBegin(GObject target)
        {
            if (!Touchable(target))
            {
                Debug.LogWarning("[FairyGUI] \"" + target.name + "\" cannot be touched now (hidden, not touchable or not shown)");
                return false;
            }
            Begin(target, target.LocalToGlobal(new Vector2(target.width * 0.5f, target.height * 0.5f)));
            return true;
        }

        // Stand-in only, for the host: a finger goes down at a global point (pixels, y down); the object under it is
        // touched, if any.
        public void SimulateTouchBegin(Vector2 globalPosition)
        {
            Begin(GRoot.inst.HitTest(globalPosition), globalPosition);
        }

        // Stand-in only, for the host: the finger moves to a global point; a press on a draggable object becomes a drag.
        public void SimulateTouchMove(Vector2 globalPosition)
        {
            if (!m_Touching)
                return;
            m_TouchPos = globalPosition;
            m_Moved = true;
            if (m_DragCandidate != null && !m_DragStarted && Distance(m_BeginPos, globalPosition) > DragSensitivity)
            {
                m_DragStarted = true;
                m_ClickCancelled = true;
                if (!m_DragCandidate.DispatchEvent("onDragStart", 0, CurrentInput()))
                    StartDragging(m_DragCandidate);
            }
            if (m_Dragging != null)
            {
                GObject d = m_Dragging;
                d.SetPosition(m_DragObjStart.x + m_TouchPos.x - m_DragTouchStart.x, m_DragObjStart.y + m_TouchPos.y - m_DragTouchStart.y, d.z);
                d.DispatchEvent("onDragMove", null, CurrentInput());
            }
        }

        // Stand-in only, for the host: the finger goes up; ends a drag, or clicks the touched object unless the click was
        // cancelled or the finger moved off it.
        public bool SimulateTouchEnd()
        {
            if (!m_Touching)
                return false;
            InputEvent input = CurrentInput();
            Bubble(m_Target, "onTouchEnd", input);
            if (m_Dragging != null)
            {
                GObject d = m_Dragging;
                m_Dragging = null;
                d.DispatchEvent("onDragEnd", null, input);
            }
            if (!m_ClickCancelled && (!m_Moved || IsWithin(GRoot.inst.HitTest(m_TouchPos), m_Target)))
                Bubble(m_Target, "onClick", input);
            m_Touching = false;
            return true;
        }

        void Begin(GObject target, Vector2 pos)
        {
            if (m_Touching)
                SimulateTouchEnd();
            m_Touching = true;
            m_Moved = m_DragStarted = m_ClickCancelled = false;
            m_Target = target;
            m_TouchPos = m_BeginPos = pos;
            m_DragCandidate = null;
            for (GObject o = target; o != null && m_DragCandidate == null; o = o.parent)
            {
                if (o.draggable)
                    m_DragCandidate = o;
            }
            Bubble(target, "onTouchBegin", CurrentInput());
        }

        static void Bubble(GObject from, string type, InputEvent input)
        {
            GObject child = null;
            for (GObject o = from; o != null; o = o.parent)
            {
                if (type == "onClick")
                    o.OnClickPassing(child);
                o.DispatchEvent(type, null, input);
                child = o;
            }
        }

        static bool Touchable(GObject target)
        {
            for (GObject o = target; o != null; o = o.parent)
            {
                if (o.isDisposed || !o.shown || !o.touchable)
                    return false;
                if (o is GRoot)
                    return true;
            }
            return false;
        }

        static bool IsWithin(GObject obj, GObject ancestor)
        {
            for (GObject o = obj; o != null; o = o.parent)
            {
                if (o == ancestor)
                    return true;
            }
            return false;
        }

        static float Distance(Vector2 a, Vector2 b)
        {
            return Mathf.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y));
        }

        // The dragged object follows the touch from where both are now.
        internal void StartDragging(GObject obj)
        {
            m_Dragging = obj;
            m_DragTouchStart = m_TouchPos;
            m_DragObjStart = obj.xy;
        }

        internal void StopDragging(GObject obj)
        {
            if (m_Dragging == obj)
                m_Dragging = null;
        }

        // Calls tick(deltaTime) every frame until it returns false.
        internal void AddTicker(Func<float, bool> tick)
        {
            if (!m_Tickers.Contains(tick))
                m_Tickers.Add(tick);
        }

        void Tick(float dt)
        {
            foreach (Func<float, bool> tick in m_Tickers.ToArray())
            {
                bool more;
                try
                {
                    more = tick(dt);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    more = false;
                }
                if (!more)
                    m_Tickers.Remove(tick);
            }
        }
    }

    public class GRoot : GComponent
    {
        static GRoot s_Inst;

        public static GRoot inst
        {
            get
            {
                if (s_Inst == null)
                    s_Inst = new GRoot();
                return s_Inst;
            }
        }

        GRoot()
        {
            name = "GRoot";
            SetSize(Screen.width, Screen.height);
        }

        public GObject touchTarget
        {
            get { return Stage.inst.touchTarget; }
        }

        // FairyGUI plays button sounds unless disabled; there are none here, only the flag.
        internal bool soundEnabled { get; private set; } = true;

        public void DisableSound()
        {
            soundEnabled = false;
        }

        public void EnableSound()
        {
            soundEnabled = true;
        }
    }
}

// Stand-in for FairyGUI.LongPressGesture (FairyGUI): while its host is pressed, onBegin and onAction fire once the
// press has lasted trigger seconds (then onAction every second unless once); onEnd fires when a press
// that began ends. Moving the touch more than 50 pixels cancels the press.
using UnityEngine;

namespace FairyGUI
{
    public class LongPressGesture
    {
        float m_Held, m_NextAction;
        bool m_Pressing, m_Started;
        Vector2 m_StartPos;

        public GObject host { get; private set; }
        public EventListener onBegin { get; private set; }
        public EventListener onEnd { get; private set; }
        public EventListener onAction { get; private set; }
        const float Interval = 1f;
        const float HoldRangeRadius = 50f;

        public float trigger = 1.5f;
        public bool once;

        public LongPressGesture(GObject host)
        {
            this.host = host;
            onBegin = new EventListener(this);
            onEnd = new EventListener(this);
            onAction = new EventListener(this);
            host.onTouchBegin.Add(TouchBegin);
            host.onTouchEnd.Add(TouchEnd);
        }

        // Takes the gesture off its host: a press no longer begins it.
        public void Dispose()
        {
            host.onTouchBegin.Remove(TouchBegin);
            host.onTouchEnd.Remove(TouchEnd);
            m_Pressing = false;
        }

        void TouchBegin(EventContext context)
        {
            m_Pressing = true;
            m_Started = false;
            m_Held = 0f;
            m_StartPos = context.inputEvent.position;
            Stage.inst.AddTicker(Tick);
        }

        void TouchEnd()
        {
            if (!m_Pressing)
                return;
            m_Pressing = false;
            if (m_Started)
                onEnd.Call();
        }

        bool Tick(float dt)
        {
            if (!m_Pressing || host.isDisposed)
                return false;
            Vector2 pos = Stage.inst.GetTouchPosition(0);
            if (Mathf.Abs(pos.x - m_StartPos.x) > HoldRangeRadius || Mathf.Abs(pos.y - m_StartPos.y) > HoldRangeRadius)
            {
                TouchEnd();
                return false;
            }
            m_Held += dt;
            if (!m_Started)
            {
                if (m_Held < trigger)
                    return true;
                m_Started = true;
                m_NextAction = m_Held + Interval;
                onBegin.Call();
                onAction.Call();
                return m_Pressing && !once;
            }
            if (m_Held >= m_NextAction)
            {
                m_NextAction += Interval;
                onAction.Call();
            }
            return m_Pressing;
        }
    }
}

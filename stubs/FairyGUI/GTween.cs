// Stand-in for FairyGUI.GTween, GTweener, TweenValue and the tween callbacks (FairyGUI): tweens advance every frame
// (unscaled time, FairyGUI's default quad-out ease), call OnUpdate each frame and OnComplete at the end; a tween
// whose target object is disposed is killed.
using UnityEngine;

namespace FairyGUI
{
    /// <summary>
    /// A tweener fills its TweenValue with the start state as soon as it is built, then the stage
    /// ticker calls Tick each frame, which eases or shakes the value, repeats or flips direction
    /// per SetRepeat, and drops the tweener when it ends or is killed.
    /// </summary>
    public delegate void GTweenCallback();

    public delegate void GTweenCallback1(GTweener tweener);

    public class TweenValue
    {
        public float x;
        public float y;
        /// <summary>
        /// This stub keeps z internal, so outside its assembly only vec3 exposes it; in FairyGUI's
        /// TweenValue z is a public field.
        /// </summary>
        internal float z;
        public double d;

        public Vector2 vec2
        {
            get { return new Vector2(x, y); }
        }

        public Vector3 vec3
        {
            get { return new Vector3(x, y, z); }
        }
    }

    public static class GTween
    {
        public static GTweener To(float startValue, float endValue, float duration)
        {
            return new GTweener(1, new Vector3(startValue, 0f, 0f), new Vector3(endValue, 0f, 0f), duration, 0f);
        }

        public static GTweener To(Vector2 startValue, Vector2 endValue, float duration)
        {
            return new GTweener(2, startValue, endValue, duration, 0f);
        }

        public static GTweener To(Vector3 startValue, Vector3 endValue, float duration)
        {
            return new GTweener(3, startValue, endValue, duration, 0f);
        }

        public static GTweener DelayedCall(float delay)
        {
            return new GTweener(0, Vector3.zero, Vector3.zero, delay, 0f);
        }

        // The value shakes around startValue by up to amplitude, less and less, and ends at startValue.
        public static GTweener Shake(Vector3 startValue, float amplitude, float duration)
        {
            return new GTweener(3, startValue, startValue, duration, amplitude);
        }
    }

    public class GTweener
    {
        readonly int m_Dims;
        readonly Vector3 m_Start, m_End;
        readonly float m_Duration, m_Shake;
        float m_Elapsed;
        int m_Repeat;
        bool m_Yoyo, m_Reversed, m_Killed;
        GTweenCallback1 m_OnUpdate;
        GTweenCallback m_OnComplete0;
        GTweenCallback1 m_OnComplete1;

        internal GTweener(int dims, Vector3 start, Vector3 end, float duration, float shake)
        {
            m_Dims = dims;
            m_Start = start;
            m_End = end;
            m_Duration = duration;
            m_Shake = shake;
            value = new TweenValue();
            Apply(0f);
            Stage.inst.AddTicker(Tick);
        }

        public TweenValue value { get; private set; }
        public object target { get; private set; }

        public GTweener SetTarget(object value)
        {
            target = value;
            return this;
        }

        // times -1 repeats until killed; yoyo plays every other pass backwards.
        public GTweener SetRepeat(int times, bool yoyo)
        {
            m_Repeat = times;
            m_Yoyo = yoyo;
            return this;
        }

        public GTweener OnUpdate(GTweenCallback1 callback)
        {
            m_OnUpdate = callback;
            return this;
        }

        public GTweener OnComplete(GTweenCallback callback)
        {
            m_OnComplete0 = callback;
            return this;
        }

        public GTweener OnComplete(GTweenCallback1 callback)
        {
            m_OnComplete1 = callback;
            return this;
        }

        bool Tick(float dt)
        {
            if (m_Killed || (target is GObject g && g.isDisposed))
                return false;
            m_Elapsed += dt;
            bool passDone = m_Elapsed >= m_Duration;
            float t = m_Duration > 0f ? Mathf.Clamp01(m_Elapsed / m_Duration) : 1f;
            Apply(m_Reversed ? 1f - t : t);
            if (m_Dims > 0)
                m_OnUpdate?.Invoke(this);
            if (!passDone)
                return true;
            if (m_Repeat != 0)
            {
                if (m_Repeat > 0)
                    m_Repeat--;
                m_Elapsed = 0f;
                if (m_Yoyo)
                    m_Reversed = !m_Reversed;
                return true;
            }
            m_Killed = true;
            m_OnComplete0?.Invoke();
            m_OnComplete1?.Invoke(this);
            return false;
        }

        void Apply(float t)
        {
            Vector3 v;
            if (m_Shake > 0f)
            {
                float r = m_Shake * (1f - t);
                v = t >= 1f ? m_Start : new Vector3(m_Start.x + (Random.value * 2f - 1f) * r, m_Start.y + (Random.value * 2f - 1f) * r, m_Start.z);
            }
            else
            {
                float e = 1f - (1f - t) * (1f - t);
                v = new Vector3(m_Start.x + (m_End.x - m_Start.x) * e, m_Start.y + (m_End.y - m_Start.y) * e, m_Start.z + (m_End.z - m_Start.z) * e);
            }
            value.x = v.x;
            value.y = v.y;
            value.z = v.z;
            value.d = v.x;
        }
    }
}

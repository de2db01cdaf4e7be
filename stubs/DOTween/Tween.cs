// Stand-in for DG.Tweening.Tween, Tweener and Sequence (DOTween): a tween runs from its start value (read when it
// first advances) to its end value over its duration, calls onUpdate each step and onComplete at the end, then is
// killed; one whose target object is destroyed is killed. A sequence plays its parts one after another.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public abstract class Tween
    {
        public TweenCallback onUpdate;
        public TweenCallback onComplete;
        internal float m_Duration;
        internal float m_Elapsed;
        internal bool m_Started, m_Killed;

        internal Tween(float duration)
        {
            m_Duration = Math.Max(0f, duration);
        }

        public Tween OnComplete(TweenCallback action)
        {
            onComplete = action;
            return this;
        }

        public void Kill()
        {
            m_Killed = true;
        }

        // DOTween's TweenExtensions.IsActive: false once the tween is killed or has completed.
        public bool IsActive()
        {
            return !m_Killed;
        }

        // Moves the tween to a time from its start; past its duration it completes.
        internal void Goto(float time)
        {
            if (m_Killed)
                return;
            if (TargetGone())
            {
                Kill();
                return;
            }
            if (!m_Started)
            {
                m_Started = true;
                Begin();
            }
            m_Elapsed = Math.Min(time, m_Duration);
            Apply(m_Elapsed);
            onUpdate?.Invoke();
            if (m_Elapsed < m_Duration || m_Killed)
                return;
            m_Killed = true;
            onComplete?.Invoke();
        }

        internal virtual bool TargetGone()
        {
            return false;
        }

        internal abstract void Begin();

        internal abstract void Apply(float elapsed);
    }

    public sealed class Tweener : Tween
    {
        readonly UnityEngine.Object m_Target;
        readonly Action m_ReadStart;
        readonly Action<float> m_Set;

        internal Tweener(float duration, UnityEngine.Object target, Action readStart, Action<float> set) : base(duration)
        {
            m_Target = target;
            m_ReadStart = readStart;
            m_Set = set;
        }

        internal override bool TargetGone()
        {
            return !ReferenceEquals(m_Target, null) && m_Target == null;
        }

        internal override void Begin()
        {
            m_ReadStart();
        }

        internal override void Apply(float elapsed)
        {
            float t = m_Duration > 0f ? elapsed / m_Duration : 1f;
            m_Set(t * (2f - t));
        }
    }

    public sealed class Sequence : Tween
    {
        sealed class Part
        {
            public float at;
            public Tween tween;
            public TweenCallback callback;
        }

        readonly List<Part> m_Parts = new List<Part>();

        internal Sequence() : base(0f)
        {
        }

        public Sequence Append(Tween t)
        {
            DOTween.Adopt(t);
            m_Parts.Add(new Part { at = m_Duration, tween = t });
            m_Duration += t.m_Duration;
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            m_Duration += Math.Max(0f, interval);
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            m_Parts.Add(new Part { at = m_Duration, callback = callback });
            return this;
        }

        internal override void Begin()
        {
        }

        internal override void Apply(float elapsed)
        {
            foreach (Part part in m_Parts.ToArray())
            {
                if (part.at > elapsed || m_Killed)
                    continue;
                if (part.tween != null)
                {
                    part.tween.Goto(elapsed - part.at);
                }
                else if (part.callback != null)
                {
                    TweenCallback call = part.callback;
                    part.callback = null;
                    call();
                }
            }
        }
    }
}

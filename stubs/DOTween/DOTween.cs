// Stand-in for DG.Tweening.DOTween (DOTween): creates tweens and advances every running one each frame by
// Time.deltaTime (after the MonoBehaviours' Update), with DOTween's default OutQuad ease.
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public static class DOTween
    {
        static readonly List<Tween> s_Running = new List<Tween>();

        static DOTween()
        {
            EngineLoop.Updated += Update;
        }

        /// <summary>
        /// This stub gives a plain Tweener, where DOTween gives a TweenerCore typed by its value
        /// and plugin options.
        /// </summary>
        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            float start = 0f;
            return Play(new Tweener(duration, null, () => start = getter(), p => setter(start + (endValue - start) * p)));
        }

        public static Tweener To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
        {
            Vector2 start = default(Vector2);
            return Play(new Tweener(duration, null, () => start = getter(),
                p => setter(new Vector2(start.x + (endValue.x - start.x) * p, start.y + (endValue.y - start.y) * p))));
        }

        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            Vector3 start = default(Vector3);
            return Play(new Tweener(duration, null, () => start = getter(), p => setter(start + (endValue - start) * p)));
        }

        public static Sequence Sequence()
        {
            return Play(new Sequence());
        }

        internal static T Play<T>(T tween) where T : Tween
        {
            s_Running.Add(tween);
            return tween;
        }

        internal static void Adopt(Tween tween)
        {
            s_Running.Remove(tween);
        }

        static void Update()
        {
            foreach (Tween t in s_Running.ToArray())
            {
                try
                {
                    t.Goto(t.m_Elapsed + Time.deltaTime);
                }
                catch (System.Exception e)
                {
                    Debug.LogException(e);
                    t.Kill();
                }
            }
            s_Running.RemoveAll(t => t.m_Killed);
        }
    }
}

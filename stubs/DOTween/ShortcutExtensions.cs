// Stand-in for DG.Tweening.ShortcutExtensions and DOTweenModuleAudio (DOTween): tweens on a Transform's position and
// scale and an AudioSource's volume; each is killed when its target is destroyed.
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        /// <summary>
        /// This stub has no snapping parameter, unlike DOTween's DOMove and DOLocalMoveY, which
        /// take an optional flag that rounds values to integers.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 start = Vector3.zero;
            return DOTween.Play(new Tweener(duration, target, () => start = target.position, p => target.position = start + (endValue - start) * p));
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            float start = 0f;
            return DOTween.Play(new Tweener(duration, target, () => start = target.localPosition.y, p =>
            {
                Vector3 pos = target.localPosition;
                target.localPosition = new Vector3(pos.x, start + (endValue - start) * p, pos.z);
            }));
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            Vector3 start = Vector3.one;
            Vector3 end = new Vector3(endValue, endValue, endValue);
            return DOTween.Play(new Tweener(duration, target, () => start = target.localScale, p => target.localScale = start + (end - start) * p));
        }

        public static Tweener DOFade(this AudioSource target, float endValue, float duration)
        {
            float start = 0f;
            float end = Mathf.Clamp01(endValue);
            return DOTween.Play(new Tweener(duration, target, () => start = target.volume, p => target.volume = start + (end - start) * p));
        }
    }
}

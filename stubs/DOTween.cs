// Stand-in for DOTween (DG.Tweening): DOMove and DOScale move a transform evenly over frames on
// scaled time, and OnComplete runs at the end; a tween whose target is destroyed just stops.
using System;
using System.Collections;
using UnityEngine;

namespace DG.Tweening
{
    public class Tweener
    {
        internal Action onComplete;

        public Tweener OnComplete(Action action)
        {
            onComplete = action;
            return this;
        }
    }

    public class DOTweenComponent : MonoBehaviour { }

    public static class ShortcutExtensions
    {
        static DOTweenComponent host;

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration) =>
            Play(target, v => target.position = v, target.position, endValue, duration);

        public static Tweener DOScale(this Transform target, float endValue, float duration) =>
            Play(target, v => target.localScale = v, target.localScale, Vector3.one * endValue, duration);

        static Tweener Play(Transform target, Action<Vector3> set, Vector3 from, Vector3 to, float duration)
        {
            var tween = new Tweener();
            if (host == null) host = new GameObject("[DOTween]").AddComponent<DOTweenComponent>();
            host.StartCoroutine(Run(tween, target, set, from, to, duration));
            return tween;
        }

        static IEnumerator Run(Tweener tween, Transform target, Action<Vector3> set, Vector3 from, Vector3 to, float duration)
        {
            for (float t = 0f; t < duration;)
            {
                yield return null;
                if (target == null) yield break;
                // Moves evenly in time, while DOTween eases with OutQuad unless told otherwise.
                t += Time.deltaTime;
                set(Vector3.Lerp(from, to, t / duration));
            }
            tween.onComplete?.Invoke();
        }
    }
}

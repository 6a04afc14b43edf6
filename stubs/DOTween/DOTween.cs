// Stand-in for the DOTween plug-in (DG.Tweening): a small working replacement with scale tweens only, advanced
// once a frame by Engine. Not DOTween's code.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease { Linear, OutBack }

    public class Tweener
    {
        internal Transform target;
        internal Vector3 from, to;
        internal float duration, elapsed;
        /// <summary>
        /// New tweens here default to Linear, while DOTween's default ease is OutQuad unless
        /// DOTween.defaultEaseType is changed.
        /// </summary>
        internal Ease ease = Ease.Linear;

        internal float Progress()
        {
            float t = duration <= 0 ? 1 : Math.Min(1, elapsed / duration);
            if (ease != Ease.OutBack) return t;
            const float c1 = 1.70158f, c3 = c1 + 1;
            return 1 + c3 * (t - 1) * (t - 1) * (t - 1) + c1 * (t - 1) * (t - 1);
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            var tween = new Tweener { target = target, from = target.localScale, to = endValue, duration = duration };
            DOTween.active.Add(tween);
            return tween;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T tween, Ease ease) where T : Tweener
        {
            tween.ease = ease;
            return tween;
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tweener> active = new List<Tweener>();

        public static int KillAll()
        {
            int count = active.Count;
            active.Clear();
            return count;
        }

        internal static void Update(float deltaTime)
        {
            foreach (var tween in active.ToArray())
            {
                if (tween.target == null) { active.Remove(tween); continue; }
                tween.elapsed += deltaTime;
                tween.target.localScale = tween.from + (tween.to - tween.from) * tween.Progress();
                if (tween.elapsed >= tween.duration) active.Remove(tween);
            }
        }
    }
}

// Stand-in for DOTween (DG.Tweening), written from this project's callers: tweens advance each engine frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public class Tween
    {
        internal object target;
        internal float duration, elapsed;
        internal Action<float> apply;
        public Action onComplete;

        public Tween OnComplete(Action action)
        {
            onComplete = action;
            return this;
        }

        // Killing with complete jumps to the end value and fires OnComplete.
        public void Kill(bool complete = false)
        {
            if (DOTween.running.Remove(this) && complete) Finish();
        }

        internal void Finish()
        {
            apply(1);
            onComplete?.Invoke();
        }
    }

    public class Tweener : Tween { }

    public static class DOTween
    {
        internal static readonly List<Tween> running = new List<Tween>();

        // Engine.Reset clears PreUpdate, then runs OnReset: tweens are dropped and the hook put back.
        static DOTween()
        {
            Engine.PreUpdate += Step;
            Engine.OnReset += () =>
            {
                running.Clear();
                Engine.PreUpdate += Step;
            };
        }

        internal static Tweener Add(object target, float duration, Action<float> apply)
        {
            var t = new Tweener { target = target, duration = duration, apply = apply };
            running.Add(t);
            return t;
        }

        // Default ease OutQuad; a tween whose target was destroyed is dropped.
        static void Step()
        {
            foreach (var t in running.ToArray())
            {
                if (!running.Contains(t)) continue;
                if (t.target is UnityEngine.Object o && o == null)
                {
                    running.Remove(t);
                    continue;
                }
                t.elapsed += Time.deltaTime;
                if (t.elapsed >= t.duration)
                {
                    running.Remove(t);
                    t.Finish();
                }
                else
                {
                    float p = t.elapsed / t.duration;
                    t.apply(p * (2 - p));
                }
            }
        }

        /// <summary>
        /// Takes the start value as an argument, unlike DOTween's To, which reads it through a
        /// getter; the eased fraction is mapped from startValue to endValue.
        /// </summary>
        public static Tweener To(Action<float> setter, float startValue, float endValue, float duration) =>
            Add(null, duration, p => setter(startValue + (endValue - startValue) * p));

        public static int Kill(object target, bool complete = false)
        {
            var list = running.FindAll(t => Equals(t.target, target));
            foreach (var t in list) t.Kill(complete);
            return list.Count;
        }

        public static int KillAll(bool complete = false)
        {
            var list = running.ToArray();
            foreach (var t in list) t.Kill(complete);
            return list.Length;
        }

        public static bool IsTweening(object target) => running.Exists(t => Equals(t.target, target));
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform t, Vector3 to, float duration)
        {
            Vector3 from = t.position;
            return DOTween.Add(t, duration, p => t.position = from + (to - from) * p);
        }

        public static Tweener DOLocalMoveY(this Transform t, float to, float duration)
        {
            float from = t.localPosition.y;
            return DOTween.Add(t, duration, p =>
            {
                Vector3 v = t.localPosition;
                v.y = from + (to - from) * p;
                t.localPosition = v;
            });
        }

        public static Tweener DOScale(this Transform t, Vector3 to, float duration)
        {
            Vector3 from = t.localScale;
            return DOTween.Add(t, duration, p => t.localScale = from + (to - from) * p);
        }

        public static Tweener DOFade(this CanvasGroup g, float to, float duration)
        {
            float from = g.alpha;
            return DOTween.Add(g, duration, p => g.alpha = from + (to - from) * p);
        }

        public static int DOKill(this Component c, bool complete = false) => DOTween.Kill(c, complete);
    }
}

// Stand-in for DOTween (DG.Tweening), which no registry serves: a small working replacement with
// the tweens the game uses. A tween reaches its end value over its duration on the engine's clock.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public enum Ease { Linear, InOutExpo }

    public enum LoopType { Yoyo }

    public class Tweener
    {
        internal UnityEngine.Object target;
        internal Action<float> apply;
        internal double start;
        internal float duration;
        internal int loops = 1;
        /// <summary>
        /// The ease starts as Linear here, while DOTween's default ease is OutQuad.
        /// </summary>
        internal Ease ease;
        internal object id;

        /// <summary>-1 loops go back and forth until killed.</summary>
        public Tweener SetLoops(int loops, LoopType loopType)
        {
            this.loops = loops;
            return this;
        }

        public Tweener SetEase(Ease ease)
        {
            this.ease = ease;
            return this;
        }

        public Tweener SetId(object id)
        {
            this.id = id;
            return this;
        }

        /// <summary>Applies the value for this moment; true once the tween has ended.</summary>
        internal bool Update(double now)
        {
            double cycles = (now - start) / duration;
            bool ended = loops >= 0 && cycles >= loops;
            if (ended) cycles = loops;
            int cycle = (int)Math.Floor(cycles);
            double part = cycles - cycle;
            if (ended && cycle > 0)
            {
                cycle--;
                part = 1;
            }
            apply(Eased(cycle % 2 == 1 ? 1 - part : part));
            return ended;
        }

        float Eased(double t)
        {
            if (ease == Ease.InOutExpo && t > 0 && t < 1)
                t = t < 0.5 ? Math.Pow(2, 20 * t - 10) / 2 : (2 - Math.Pow(2, -20 * t + 10)) / 2;
            return (float)t;
        }
    }

    public static class DOTween
    {
        static List<Tweener> tweens = new List<Tweener>();

        /// <summary>
        /// This stub matches only the id given to SetId, while DOTween's Kill also kills the tweens
        /// whose target is the given object.
        /// </summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            List<Tweener> killed = tweens.Where(t => Equals(t.id, targetOrId)).ToList();
            foreach (Tweener t in killed)
            {
                if (complete) t.apply(1);
                tweens.Remove(t);
            }
            return killed.Count;
        }

        internal static Tweener Add(UnityEngine.Object target, float duration, Action<float> apply)
        {
            var t = new Tweener { target = target, duration = duration, apply = apply, start = Engine.time };
            if (duration <= 0) apply(1);
            else tweens.Add(t);
            return t;
        }

        internal static void Step(double now)
        {
            foreach (Tweener t in tweens.ToList())
                if (t.target == null || t.Update(now)) tweens.Remove(t);
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            float from = target.color.a;
            return DOTween.Add(target, duration, k =>
            {
                Color c = target.color;
                c.a = from + (endValue - from) * k;
                target.color = c;
            });
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = target.position;
            return DOTween.Add(target, duration, k => target.position = new Vector3(
                from.x + (endValue.x - from.x) * k, from.y + (endValue.y - from.y) * k, from.z + (endValue.z - from.z) * k));
        }
    }
}

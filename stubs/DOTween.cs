// Stand-in for DOTween (DG.Tweening): tweens of a transform's position and scale that move with
// game time each frame along their ease curve, stepped by the engine stand-in after Update.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease { OutQuad, OutSine, InOutQuad, OutElastic }

    public enum LoopType { Yoyo }

    public class Tween
    {
        static List<Tween> running = new List<Tween>();
        Action<float> apply;
        float duration;
        float elapsed;
        int loops = 1;
        Ease ease = Ease.OutQuad;

        internal Tween(float duration, Action<float> apply)
        {
            this.duration = duration;
            this.apply = apply;
            running.Add(this);
        }

        public Tween SetEase(Ease ease)
        {
            this.ease = ease;
            return this;
        }

        /// <summary>
        /// The loop type argument is ignored, and every looping tween runs as a yoyo. That matches
        /// DOTween only for LoopType.Yoyo, the one value this stub defines.
        /// </summary>
        public Tween SetLoops(int loops, LoopType loopType)
        {
            this.loops = loops;
            return this;
        }

        internal static void Step(float deltaTime)
        {
            foreach (Tween tween in running.ToArray())
            {
                tween.elapsed += deltaTime;
                int cycle = (int)((tween.elapsed + 0.00001f) / tween.duration);
                bool done = tween.loops >= 0 && cycle >= tween.loops;
                float t = done ? 1f : tween.elapsed / tween.duration - cycle;
                if (done ? tween.loops % 2 == 0 : cycle % 2 == 1)
                {
                    t = 1f - t;
                }
                tween.apply(Evaluate(tween.ease, t));
                if (done)
                {
                    running.Remove(tween);
                }
            }
        }

        internal static void KillAll()
        {
            running.Clear();
        }

        static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.OutSine:
                    return Mathf.Sin(t * Mathf.PI / 2f);
                case Ease.InOutQuad:
                    return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
                case Ease.OutElastic:
                    return t <= 0f || t >= 1f ? t : (float)(Math.Pow(2, -10 * t) * Math.Sin((t * 10 - 0.75) * 2 * Math.PI / 3) + 1);
                default:
                    return 1f - (1f - t) * (1f - t);
            }
        }
    }

    public static class DOTween
    {
        public static void KillAll()
        {
            Tween.KillAll();
        }
    }

    public static class ShortcutExtensions
    {
        public static Tween DOMove(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 start = target.position;
            return new Tween(duration, t => target.position = Vector3.LerpUnclamped(start, endValue, t));
        }

        public static Tween DOScale(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 start = target.localScale;
            return new Tween(duration, t => target.localScale = Vector3.LerpUnclamped(start, endValue, t));
        }

        public static Tween DOScaleY(this Transform target, float endValue, float duration)
        {
            float start = target.localScale.y;
            return new Tween(duration, t => target.localScale = new Vector3(target.localScale.x, start + (endValue - start) * t, target.localScale.z));
        }
    }
}

// Stand-in for DOTween's manager and tween extensions (DG.Tweening): plays the live tweens once a frame on game time.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();   // playing root tweens, in creation order

        // Engine.Reset drops the frame subscribers; the host runs this again after it, so there is exactly one.
        static DOTween()
        {
            Engine.OnUpdate -= Update;
            Engine.OnUpdate += Update;
        }

        public static Sequence Sequence()
        {
            return new Sequence();
        }

        /// <summary>
        /// Unlike DOTween's KillAll, which takes an optional complete flag and returns the number
        /// of tweens killed, this one takes no argument and returns nothing.
        /// </summary>
        public static void KillAll()
        {
            foreach (Tween t in tweens.ToArray()) Kill(t);
        }

        internal static void Add(Tween t)
        {
            tweens.Add(t);
        }

        internal static void Remove(Tween t)
        {
            tweens.Remove(t);
        }

        internal static void Kill(Tween t)
        {
            t.active = false;
            tweens.Remove(t);
        }

        internal static int KillTarget(Object target, bool complete)
        {
            int killed = 0;
            foreach (Tween t in tweens.ToArray())
            {
                if (!t.active || !ReferenceEquals(t.target, target)) continue;
                if (complete) Complete(t);
                Kill(t);
                killed++;
            }
            return killed;
        }

        internal static void Complete(Tween t)
        {
            if (t.loops >= 0 && !t.complete) t.Goto(t.FullDuration, true);
        }

        static void Update()
        {
            float dt = Time.deltaTime;
            foreach (Tween t in tweens.ToArray())
            {
                if (!t.active) continue;
                if (t.TargetDestroyed)
                {
                    Kill(t);
                    continue;
                }
                float step = dt;
                if (t.elapsedDelay < t.delay)
                {
                    t.elapsedDelay += dt;
                    if (t.elapsedDelay < t.delay) continue;
                    step = t.elapsedDelay - t.delay;
                }
                t.Goto(t.position + step, true);
                if (t.complete && t.active) Kill(t);
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            t.loops = loops;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loops = loops;
            t.loopType = loopType;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }

    public static class TweenExtensions
    {
        // Tweens play as soon as they are created and nothing here pauses them, so Play only hands the tween back.
        public static T Play<T>(this T t) where T : Tween
        {
            return t;
        }

        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.active) return;
            if (complete) DOTween.Complete(t);
            DOTween.Kill(t);
        }

        public static CustomYieldInstruction WaitForCompletion(this Tween t)
        {
            return new TweenWait(t);
        }

        class TweenWait : CustomYieldInstruction
        {
            readonly Tween tween;

            public TweenWait(Tween tween)
            {
                this.tween = tween;
            }

            public override bool keepWaiting => tween.active && !tween.complete;
        }
    }
}

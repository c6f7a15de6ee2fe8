// Stand-in for DOTween's tween types (DG.Tweening): Tween, Tweener, Sequence, their enums and Penner eases.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Linear, InSine, OutSine, InOutSine, OutQuad, InQuart, OutQuart, InOutQuart, InBack, OutBack, InOutBack }

    public enum LoopType { Restart, Yoyo }

    public enum RotateMode { Fast, FastBeyond360 }

    public enum ScrambleMode { None }

    public abstract class Tween
    {
        internal UnityEngine.Object target;      // what DOKill matches; null for sequences
        internal Ease ease = Ease.OutQuad;       // DOTween's default ease
        internal float delay, elapsedDelay;
        internal float duration;                 // one loop
        internal int loops = 1;                  // -1: forever
        internal LoopType loopType = LoopType.Restart;
        internal TweenCallback onComplete;
        internal bool active = true, started, complete;
        internal float position;                 // time played after the delay, over all loops

        internal bool TargetDestroyed => !ReferenceEquals(target, null) && target == null;

        internal float FullDuration => loops < 0 ? float.PositiveInfinity : duration * loops;

        // Moves to time t of the whole tween (loops included) and applies it; OnComplete fires when the end is
        // reached going forward (a nested tween completes again each time its sequence plays past it).
        internal void Goto(float t, bool forward)
        {
            t = Math.Min(Math.Max(t, 0f), FullDuration);
            position = t;
            if (!started)
            {
                started = true;
                Startup();
            }
            int loop = 0;
            float local = duration;
            if (duration > 0)
            {
                loop = (int)(t / duration);
                local = t - loop * duration;
            }
            if (loops >= 0 && loop >= loops)
            {
                loop = loops - 1;
                local = duration;
            }
            float f = duration > 0 ? local / duration : 1f;
            if (loopType == LoopType.Yoyo && loop % 2 == 1) f = 1f - f;
            Apply(loop, f);

            bool wasComplete = complete;
            complete = t >= FullDuration;
            if (complete && !wasComplete && forward && onComplete != null) onComplete();
        }

        // Reads the start values (once, when the tween first plays after its delay).
        internal abstract void Startup();

        // Applies loop number `loop` at linear fraction f (0..1, already reversed on yoyo back loops).
        internal abstract void Apply(int loop, float f);
    }

    public class Tweener : Tween
    {
        readonly Func<Action<float>> begin;     // reads the start value, returns the setter of a 0..1 progress
        Action<float> set;
        internal bool easeInside;               // the setter eases itself (shake: ease per shake segment)

        internal Tweener(UnityEngine.Object target, float duration, Func<Action<float>> begin)
        {
            this.target = target;
            this.duration = duration;
            this.begin = begin;
            DOTween.Add(this);
        }

        internal override void Startup()
        {
            set = begin();
        }

        internal override void Apply(int loop, float f)
        {
            set(easeInside ? f : EaseCurve.Evaluate(ease, f));
        }
    }

    public class Sequence : Tween
    {
        class Item
        {
            public Tween tween;
            public TweenCallback callback;
            public float start, length;
            public float last = -1f;             // item time last applied; -1: before its start
        }

        readonly List<Item> items = new List<Item>();
        int playedLoop;
        float seqPos = -1f;                      // timeline position last applied

        internal Sequence()
        {
            ease = Ease.Linear;                  // a sequence's own timeline is linear by default
            DOTween.Add(this);
        }

        public Sequence Append(Tween t)
        {
            DOTween.Remove(t);                   // the sequence plays it from now on
            if (t.loops < 0) t.loops = 1;
            float start = duration + t.delay;    // a nested tween's delay becomes a gap before it
            t.delay = 0f;
            items.Add(new Item { tween = t, start = start, length = t.FullDuration });
            duration = Math.Max(duration, start + t.FullDuration);
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            duration += interval;
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            items.Add(new Item { callback = callback, start = duration });
            return this;
        }

        internal override void Startup()
        {
        }

        internal override void Apply(int loop, float f)
        {
            while (playedLoop < loop)
            {
                bool wasBack = loopType == LoopType.Yoyo && playedLoop % 2 == 1;
                MoveTo(wasBack ? 0f : duration);
                playedLoop++;
                if (loopType == LoopType.Restart) MoveTo(-1f);   // rewind: every nested tween back to its start
                if (!active) return;
            }
            MoveTo(EaseCurve.Evaluate(ease, f) * duration);
        }

        void MoveTo(float pos)
        {
            bool forward = pos >= seqPos;
            for (int n = 0; n < items.Count && active; n++)
            {
                Item it = items[forward ? n : items.Count - 1 - n];
                float t = pos < it.start ? -1f : Math.Min(pos - it.start, it.length);
                if (t == it.last) continue;
                bool fwd = t > it.last;
                it.last = t;
                if (it.callback != null)
                {
                    if (fwd) it.callback();
                    continue;
                }
                if (it.tween.TargetDestroyed) continue;          // its object is gone: the rest plays on
                if (t >= 0f) it.tween.Goto(t, fwd);
                else if (it.tween.started) it.tween.Goto(0f, false);
            }
            seqPos = pos;
        }
    }

    static class EaseCurve
    {
        const float Overshoot = 1.70158f;

        public static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1f - (float)Math.Cos(t * Math.PI / 2);
                case Ease.OutSine: return (float)Math.Sin(t * Math.PI / 2);
                case Ease.InOutSine: return -0.5f * ((float)Math.Cos(Math.PI * t) - 1f);
                case Ease.OutQuad: return -t * (t - 2f);
                case Ease.InQuart: return t * t * t * t;
                case Ease.OutQuart: t -= 1f; return 1f - t * t * t * t;
                case Ease.InOutQuart:
                    if (t < 0.5f) return 8f * t * t * t * t;
                    t -= 1f;
                    return 1f - 8f * t * t * t * t;
                case Ease.InBack: return t * t * ((Overshoot + 1f) * t - Overshoot);
                case Ease.OutBack: t -= 1f; return t * t * ((Overshoot + 1f) * t + Overshoot) + 1f;
                case Ease.InOutBack:
                    const float s = Overshoot * 1.525f;
                    t *= 2f;
                    if (t < 1f) return 0.5f * (t * t * ((s + 1f) * t - s));
                    t -= 2f;
                    return 0.5f * (t * t * ((s + 1f) * t + s) + 2f);
            }
            throw new ArgumentOutOfRangeException(nameof(ease));
        }
    }
}

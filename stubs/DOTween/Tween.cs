// Stand-in for DOTween (DG.Tweening): tweens, sequences, eases and the manager that advances them on the engine's frame loop.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Linear,
        InQuad,
        OutQuad,
        OutCubic,
        OutQuart,
        OutQuint,
        InCirc,
        OutBounce
    }

    public enum LoopType
    {
        Restart,
        Yoyo
    }

    public abstract class Tween
    {
        internal object target;
        internal Ease ease;
        internal float delay;
        internal int loops = 1;
        internal LoopType loopType;
        internal TweenCallback onComplete;
        internal bool active = true;
        internal bool nested;
        internal bool started;
        internal bool completed;
        // Summed in double like the engine's clock, so a tween ends on the frame that a WaitForSeconds
        // of the same length started with it does.
        double elapsed;

        internal abstract float Duration { get; }

        internal float FullDuration
        {
            get { return Duration * loops; }
        }

        internal bool TargetGone
        {
            get { return target is UnityEngine.Object o && o == null; }
        }

        internal virtual void Startup()
        {
        }

        // Puts the tween at a time inside one loop (0..Duration).
        internal abstract void Render(float loopTime);

        internal void Advance(float dt)
        {
            elapsed += dt;
            if (elapsed < delay)
            {
                return;
            }
            Goto((float)(elapsed - delay));
            if (completed)
            {
                active = false;
            }
        }

        // Puts the tween at a time since its delay ended; completes it at the end of its last loop.
        internal void Goto(float position)
        {
            if (completed)
            {
                return;
            }
            if (!started)
            {
                started = true;
                Startup();
            }
            float d = Duration;
            bool done = position >= FullDuration;
            int loop = done ? loops - 1 : (d > 0f ? (int)(position / d) : 0);
            float local = done ? d : position - loop * d;
            if (loopType == LoopType.Yoyo && loop % 2 == 1)
            {
                local = d - local;
            }
            Render(local);
            if (done)
            {
                completed = true;
                TweenManager.Invoke(onComplete);
            }
        }

        internal static float Evaluate(Ease ease, float t)
        {
            if (t <= 0f)
            {
                return 0f;
            }
            if (t >= 1f)
            {
                return 1f;
            }
            float u = 1f - t;
            switch (ease)
            {
                case Ease.InQuad:
                    return t * t;
                case Ease.OutQuad:
                    return 1f - u * u;
                case Ease.OutCubic:
                    return 1f - u * u * u;
                case Ease.OutQuart:
                    return 1f - u * u * u * u;
                case Ease.OutQuint:
                    return 1f - u * u * u * u * u;
                case Ease.InCirc:
                    return 1f - Mathf.Sqrt(1f - t * t);
                case Ease.OutBounce:
                    const float n = 7.5625f, d = 2.75f;
                    if (t < 1f / d)
                    {
                        return n * t * t;
                    }
                    if (t < 2f / d)
                    {
                        t -= 1.5f / d;
                        return n * t * t + 0.75f;
                    }
                    if (t < 2.5f / d)
                    {
                        t -= 2.25f / d;
                        return n * t * t + 0.9375f;
                    }
                    t -= 2.625f / d;
                    return n * t * t + 0.984375f;
                default:
                    return t;
            }
        }
    }

    // A tween of one value: its start is read when it starts (after its delay), then each frame writes the eased value.
    public class Tweener : Tween
    {
        readonly float duration;
        readonly Func<Action<float>> setup;
        Action<float> apply;

        internal Tweener(object target, float duration, Func<Action<float>> setup)
        {
            this.target = target;
            this.duration = duration;
            this.setup = setup;
            ease = Ease.OutQuad;
            TweenManager.Add(this);
        }

        internal override float Duration
        {
            get { return duration; }
        }

        internal override void Startup()
        {
            if (!TargetGone)
            {
                apply = setup();
            }
        }

        internal override void Render(float loopTime)
        {
            if (TargetGone)
            {
                active = false;
                return;
            }
            apply?.Invoke(Evaluate(ease, duration > 0f ? loopTime / duration : 1f));
        }
    }

    // A timeline of tweens and callbacks; its ease maps its own time before the parts are placed.
    public sealed class Sequence : Tween
    {
        sealed class Part
        {
            public float at;
            public Tween tween;
            public TweenCallback callback;
            public bool fired;
        }

        readonly List<Part> parts = new List<Part>();
        float duration;

        internal Sequence()
        {
            ease = Ease.Linear;
            TweenManager.Add(this);
        }

        internal override float Duration
        {
            get { return duration; }
        }

        public Sequence Append(Tween t)
        {
            return Insert(duration, t);
        }

        public Sequence Insert(float atPosition, Tween t)
        {
            t.nested = true;
            Add(new Part { at = atPosition, tween = t });
            duration = Mathf.Max(duration, atPosition + t.delay + t.FullDuration);
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            Add(new Part { at = duration, callback = callback });
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            duration += interval;
            return this;
        }

        // Parts stay ordered by start time, in the order they were added for equal times.
        void Add(Part part)
        {
            int i = parts.Count;
            while (i > 0 && parts[i - 1].at > part.at)
            {
                i--;
            }
            parts.Insert(i, part);
        }

        internal override void Render(float loopTime)
        {
            float time = duration > 0f ? Evaluate(ease, loopTime / duration) * duration : 0f;
            if (loopTime >= duration)
            {
                time = duration;
            }
            foreach (Part part in parts)
            {
                if (time < part.at)
                {
                    continue;
                }
                if (part.callback != null)
                {
                    if (!part.fired)
                    {
                        part.fired = true;
                        TweenManager.Invoke(part.callback);
                    }
                }
                else if (part.tween.active && time >= part.at + part.tween.delay)
                {
                    part.tween.Goto(Mathf.Min(time - part.at - part.tween.delay, part.tween.FullDuration));
                }
            }
        }
    }

    // Advances every running top-level tween once per frame, in the Update phase (before the
    // coroutines), as the library's normal update does.
    internal static class TweenManager
    {
        static readonly List<Tween> tweens = new List<Tween>();

        static TweenManager()
        {
            Engine.Updating += Update;
            Engine.Resetting += tweens.Clear;
        }

        internal static void Add(Tween t)
        {
            tweens.Add(t);
        }

        internal static void KillByTarget(object target)
        {
            foreach (Tween t in tweens)
            {
                if (ReferenceEquals(t.target, target))
                {
                    t.active = false;
                }
            }
        }

        internal static void Invoke(TweenCallback callback)
        {
            if (callback == null)
            {
                return;
            }
            try
            {
                callback();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        static void Update()
        {
            float dt = Time.deltaTime;
            foreach (Tween t in tweens.ToArray())
            {
                if (!t.active || t.nested)
                {
                    continue;
                }
                if (t.TargetGone)
                {
                    t.active = false;
                    continue;
                }
                t.Advance(dt);
            }
            tweens.RemoveAll(t => !t.active || t.nested);
        }
    }

    public static class DOTween
    {
        public static Sequence Sequence()
        {
            return new Sequence();
        }
    }

    public static class DOVirtual
    {
        /// <summary>
        /// The delay is counted in scaled time here, because the manager advances every tween by
        /// Time.deltaTime; DOTween's DelayedCall ignores the time scale by default. For example,
        /// with Time.timeScale at 0 this call never fires here, while in DOTween it still fires
        /// after the delay.
        /// </summary>
        public static Tween DelayedCall(float delay, TweenCallback callback)
        {
            Sequence s = new Sequence().AppendInterval(delay);
            s.onComplete = callback;
            return s;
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

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            // A loops value of -1 gives a single loop in this stub, unlike DOTween, where -1 makes
            // the tween loop without end; any other value below 1 is also raised to 1 here.
            t.loops = Mathf.Max(1, loops);
            t.loopType = loopType;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }
}

// Stand-in for the LDFW tween framework (LDFW.Tweener): the base of the component tweens, advanced in Update by Time.deltaTime.
using System;
using UnityEngine;
using UnityEngine.Events;

namespace LDFW.Tweener
{
    public abstract class LDFWTweenBase : MonoBehaviour
    {
        public enum TweenerStyle
        {
            Once,
            Loop,
            PingPong
        }

        enum EndDestroy
        {
            None,
            Component,
            GameObject
        }

        public Transform targetTransform;
        public Vector3 fromValue;
        public Vector3 toValue;
        public float duration = 1f;
        public float startDelay;
        public TweenerStyle style;
        // Optional progress curve of the y value (0..1 in, 0..1 out); without it y moves linearly like x and z.
        public AnimationCurve animationYCurve;
        public UnityEvent tweenEndEvent = new UnityEvent();

        float percentage;
        int direction = 1;
        bool playing;
        float delayLeft;
        Action endAction;
        EndDestroy endDestroy;
        int run;

        protected Transform Target
        {
            get
            {
                if (ReferenceEquals(targetTransform, null))
                {
                    targetTransform = transform;
                }
                return targetTransform;
            }
        }

        // Writes a value (at the given progress) to what this kind of tween drives.
        protected abstract void Apply(Vector3 value, float progress);

        // Called after each timed advance, with the new progress.
        protected virtual void OnAdvanced(float progress)
        {
        }

        // Called when a run starts (Play, PlayReverse, PlayWithDelay, an Init that plays).
        protected virtual void OnRunStart()
        {
        }

        // Inits keep the settings until the next Init: the end action and auto-destroy fire at every end of a run.
        LDFWTweenBase Setup(Vector3 from, Vector3 to, float duration, float delay, Action end, EndDestroy destroy, bool play, bool setFromNow)
        {
            fromValue = from;
            toValue = to;
            this.duration = duration;
            startDelay = delay;
            endAction = end;
            endDestroy = destroy;
            if (play)
            {
                StartRun(false, delay, setFromNow);
            }
            else
            {
                run++;
                playing = false;
                percentage = 0f;
                direction = 1;
            }
            return this;
        }

        // 'interrupted': start playing now (after the delay); otherwise the tween waits for Play or is driven by hand.
        public LDFWTweenBase Init(Vector3 from, Vector3 to)
        {
            return Setup(from, to, duration, startDelay, null, EndDestroy.None, true, true);
        }

        public LDFWTweenBase Init(Vector3 from, Vector3 to, float duration, float delay = 0f, bool interrupted = true)
        {
            return Setup(from, to, duration, delay, null, EndDestroy.None, interrupted, true);
        }

        public LDFWTweenBase InitWithEndEvent(Vector3 from, Vector3 to, float duration, float delay, Action endEvent, bool interrupted = true)
        {
            return Setup(from, to, duration, delay, endEvent, EndDestroy.None, interrupted, true);
        }

        // 'setFromNow': put the target on the from value at once; otherwise it keeps its value until the delay is over.
        public LDFWTweenBase InitAutoDestroyComponent(Vector3 from, Vector3 to)
        {
            return Setup(from, to, duration, startDelay, null, EndDestroy.Component, true, true);
        }

        public LDFWTweenBase InitAutoDestroyComponent(Vector3 from, Vector3 to, float duration, float delay = 0f, bool interrupted = true, bool setFromNow = true)
        {
            return Setup(from, to, duration, delay, null, EndDestroy.Component, interrupted, setFromNow);
        }

        public LDFWTweenBase InitAutoDestroyGO(Vector3 from, Vector3 to)
        {
            return Setup(from, to, duration, startDelay, null, EndDestroy.GameObject, true, true);
        }

        public LDFWTweenBase InitAutoDestroyGO(Vector3 from, Vector3 to, float duration, float delay = 0f, bool interrupted = true, bool setFromNow = true)
        {
            return Setup(from, to, duration, delay, null, EndDestroy.GameObject, interrupted, setFromNow);
        }

        void StartRun(bool reverse, float delay, bool setNow)
        {
            run++;
            playing = true;
            direction = reverse ? -1 : 1;
            percentage = reverse ? 1f : 0f;
            delayLeft = delay;
            OnRunStart();
            if (setNow)
            {
                ApplyCurrent();
            }
        }

        public void Play()
        {
            StartRun(false, 0f, true);
        }

        public void PlayReverse()
        {
            StartRun(true, 0f, true);
        }

        public void PlayWithDelay()
        {
            StartRun(false, startDelay, true);
        }

        public void PauseTweener()
        {
            playing = false;
        }

        public void ResetTweener()
        {
            run++;
            playing = false;
            percentage = 0f;
            direction = 1;
            delayLeft = 0f;
        }

        public void SetToBeginning()
        {
            SetToPercentagePoint(0f);
        }

        public void SetToEndding()
        {
            SetToPercentagePoint(1f);
        }

        // Drives the tween by hand: stops its clock and puts it at that point (clamped to 0..1).
        public void SetToPercentagePoint(float point)
        {
            playing = false;
            percentage = Mathf.Clamp01(point);
            ApplyCurrent();
        }

        public float GetCurrentPercentage()
        {
            return percentage;
        }

        public Vector3 GetCurrentValue()
        {
            return Evaluate(percentage);
        }

        public void SwitchFromAndTo()
        {
            Vector3 v = fromValue;
            fromValue = toValue;
            toValue = v;
        }

        // Advances the tween by that many frames of Time.deltaTime, whether or not it is playing.
        public void BurstTweenBasedOnFrames(int frames = 1)
        {
            Advance(Time.deltaTime * frames);
        }

        void Update()
        {
            if (!playing)
            {
                return;
            }
            float dt = Time.deltaTime;
            if (delayLeft > 0f)
            {
                delayLeft -= dt;
                if (delayLeft > 0f)
                {
                    return;
                }
                dt = -delayLeft;
                delayLeft = 0f;
            }
            Advance(dt);
        }

        void Advance(float dt)
        {
            if (style == TweenerStyle.Once && (direction > 0 ? percentage >= 1f : percentage <= 0f))
            {
                return;
            }
            percentage += direction * (duration > 0f ? dt / duration : 1f);
            bool ended = false;
            if (style == TweenerStyle.Once)
            {
                if (percentage >= 1f || percentage <= 0f)
                {
                    percentage = Mathf.Clamp01(percentage);
                    ended = true;
                }
            }
            else if (style == TweenerStyle.Loop)
            {
                percentage -= Mathf.Floor(percentage);
            }
            else
            {
                while (percentage > 1f || percentage < 0f)
                {
                    percentage = percentage > 1f ? 2f - percentage : -percentage;
                    direction = -direction;
                }
            }
            ApplyCurrent();
            OnAdvanced(percentage);
            if (ended)
            {
                Finish();
            }
        }

        void Finish()
        {
            playing = false;
            int endedRun = run;
            Action action = endAction;
            EndDestroy destroy = endDestroy;
            action?.Invoke();
            tweenEndEvent?.Invoke();
            if (run != endedRun)
            {
                return;
            }
            if (destroy == EndDestroy.Component)
            {
                Destroy(this);
            }
            else if (destroy == EndDestroy.GameObject)
            {
                Destroy(gameObject);
            }
        }

        Vector3 Evaluate(float p)
        {
            Vector3 v = fromValue + (toValue - fromValue) * p;
            if (animationYCurve != null)
            {
                v.y = fromValue.y + (toValue.y - fromValue.y) * animationYCurve.Evaluate(p);
            }
            return v;
        }

        void ApplyCurrent()
        {
            if (Target == null)
            {
                return;
            }
            Apply(Evaluate(percentage), percentage);
        }

        protected Renderer TargetRenderer(Renderer chosen)
        {
            return chosen != null ? chosen : Target.GetComponent<Renderer>();
        }
    }
}

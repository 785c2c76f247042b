// Stand-in for the DOTween plug-in (DG.Tweening): tweens that run on the engine stand-in's frame
// loop (UnityEngine.Tweening.Ticked), with eases, delays, loops, playing backwards, kill and callbacks.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum LoopType { Restart, Yoyo, Incremental }

    /// <summary>
    /// DOTween's Ease also has Flash, InFlash, OutFlash, InOutFlash and some internal values, which
    /// this stub lacks.
    /// </summary>
    public enum Ease
    {
        Unset, Linear,
        InSine, OutSine, InOutSine,
        InQuad, OutQuad, InOutQuad,
        InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart,
        InExpo, OutExpo, InOutExpo,
        InCirc, OutCirc, InOutCirc,
        InElastic, OutElastic, InOutElastic,
        InBack, OutBack, InOutBack,
        InBounce, OutBounce, InOutBounce
    }

    /// <summary>A running tween: its settings, its place on the timeline and its callbacks.</summary>
    public abstract class Tween
    {
        internal const float Eps = 1e-5f;

        internal object id;
        internal object target;
        internal float duration;
        internal float delay;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal AnimationCurve easeCurve;
        internal bool autoKill = true;
        internal bool independentUpdate;
        internal TweenCallback onStart, onPlay, onUpdate, onStepComplete, onComplete, onRewind;

        internal bool active = true;
        internal bool isPlaying = true;
        internal bool isBackwards;
        internal bool isComplete;
        internal bool startupDone;
        internal bool playedOnce;
        internal float elapsedDelay;
        internal float position;
        internal int completedLoops;

        internal bool TargetGone => target is UnityEngine.Object o && o == null;
        bool LastLoop => loops >= 0 && completedLoops + 1 >= Math.Max(1, loops);

        internal abstract void Startup();
        internal abstract void Apply(float eased);
        internal abstract void ShiftLoop(int direction);
        internal abstract void ResetLoops();

        internal void Update(float dt)
        {
            if (TargetGone) { TweenManager.Remove(this); return; }
            if (!isPlaying) return;
            if (isBackwards) { StepBackwards(dt); return; }
            if (elapsedDelay < delay - Eps)
            {
                elapsedDelay += dt;
                if (elapsedDelay < delay - Eps) return;
                dt = Math.Max(0, elapsedDelay - delay);
                elapsedDelay = delay;
            }
            if (!startupDone) Startup();
            if (!playedOnce)
            {
                playedOnce = true;
                Fire(onStart);
                Fire(onPlay);
                if (!active || !isPlaying || isBackwards) return;
            }
            StepForwards(dt);
        }

        void StepForwards(float dt)
        {
            position += dt;
            while (duration <= 0 || position >= duration - Eps)
            {
                if (LastLoop)
                {
                    position = duration;
                    Show();
                    Fire(onUpdate);
                    if (!active) return;
                    Finish();
                    return;
                }
                Show(1f);
                completedLoops++;
                position = duration <= 0 ? 0 : Math.Max(0, position - duration);
                if (loopType == LoopType.Incremental) ShiftLoop(1);
                Fire(onStepComplete);
                if (!active || !isPlaying || isBackwards || duration <= 0) return;
            }
            Show();
            Fire(onUpdate);
        }

        void StepBackwards(float dt)
        {
            if (!startupDone) Startup();
            isComplete = false;
            position -= dt;
            while (position < -Eps && completedLoops > 0)
            {
                if (loopType == LoopType.Incremental) ShiftLoop(-1);
                completedLoops--;
                position += duration;
            }
            if (completedLoops == 0 && position <= Eps)
            {
                position = 0;
                Show();
                Fire(onUpdate);
                if (!active) return;
                isPlaying = false;
                Fire(onRewind);
                return;
            }
            Show();
            Fire(onUpdate);
        }

        void Finish()
        {
            isComplete = true;
            isPlaying = false;
            Fire(onStepComplete);
            if (!active) return;
            Fire(onComplete);
            if (autoKill && active && isComplete) TweenManager.Remove(this);
        }

        /// <summary>Sets the target to the value at the current place on the timeline.</summary>
        void Show() => Show(duration <= 0 ? 1f : Mathf.Clamp01(position / duration));
        void Show(float loopFraction)
        {
            if (TargetGone) { TweenManager.Remove(this); return; }
            float f = loopType == LoopType.Yoyo && completedLoops % 2 == 1 ? 1f - loopFraction : loopFraction;
            Apply(Eval(f));
        }

        float Eval(float f)
        {
            if (easeCurve != null && easeCurve.length > 0) return easeCurve.Evaluate(f);
            return Eases.Evaluate(ease, f);
        }

        internal void Fire(TweenCallback callback)
        {
            if (callback == null) return;
            try { callback(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        // Controls ---------------------------------------------------------------------------
        internal void Play()
        {
            if (isPlaying || (isComplete && !isBackwards)) return;
            isPlaying = true;
            if (playedOnce) Fire(onPlay);
        }

        internal void PlayForward()
        {
            isBackwards = false;
            Play();
        }

        /// <summary>Runs back to the start; at the start (already there too) onRewind fires on the next frame.</summary>
        internal void PlayBackwards()
        {
            bool was = isPlaying;
            isBackwards = true;
            isPlaying = true;
            if (!was && playedOnce) Fire(onPlay);
        }

        internal void Pause() => isPlaying = false;

        internal void Restart(bool includeDelay, float changeDelayTo)
        {
            bool was = isPlaying;
            if (changeDelayTo >= 0) delay = changeDelayTo;
            Rewind();
            if (!active) return;
            elapsedDelay = includeDelay ? 0 : delay;
            isBackwards = false;
            isPlaying = true;
            if (!was && playedOnce && elapsedDelay >= delay) Fire(onPlay);
        }

        void Rewind()
        {
            bool moved = position > 0 || completedLoops > 0 || isComplete;
            isComplete = false;
            completedLoops = 0;
            position = 0;
            if (!startupDone) return;
            ResetLoops();
            Show();
            if (moved) Fire(onRewind);
        }

        /// <summary>Jumps to the end and fires the completion callbacks; infinite loops can't complete.</summary>
        internal void Complete()
        {
            if (loops < 0 || isComplete || TargetGone) return;
            if (!startupDone) Startup();
            playedOnce = true;
            isBackwards = false;
            int last = Math.Max(1, loops) - 1;
            if (loopType == LoopType.Incremental) ShiftLoop(last - completedLoops);
            completedLoops = last;
            position = duration;
            Show();
            Finish();
        }

        internal void Kill(bool complete)
        {
            if (!active) return;
            if (complete) Complete();
            TweenManager.Remove(this);
        }
    }

    /// <summary>A tween of one value (a float, a vector or a colour, kept as four floats).</summary>
    public class Tweener : Tween
    {
        readonly Func<Vector4> getter;
        readonly Action<Vector4> setter;
        readonly Vector4 endValue;
        internal bool relative;
        internal Func<Vector4, Vector4, Vector4> adjustEnd;
        internal Vector4? fixedStart;
        internal Action<Vector4> startCaptured;
        Vector4 start, end, firstStart, firstEnd;

        internal Tweener(object target, Func<Vector4> getter, Action<Vector4> setter, Vector4 endValue, float duration)
        {
            this.target = target;
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = Math.Max(0, duration);
            TweenManager.Add(this);
        }

        internal override void Startup()
        {
            startupDone = true;
            if (TargetGone) return;
            start = fixedStart ?? getter();
            end = relative ? Add(start, endValue) : endValue;
            if (adjustEnd != null) end = adjustEnd(start, end);
            firstStart = start;
            firstEnd = end;
            startCaptured?.Invoke(start);
        }

        /// <summary>From: the target jumps to the given value at once and tweens back to where it was.</summary>
        internal void SetFrom()
        {
            if (TargetGone) return;
            var current = getter();
            start = relative ? Add(current, endValue) : endValue;
            end = current;
            if (adjustEnd != null) end = adjustEnd(start, end);
            firstStart = start;
            firstEnd = end;
            startupDone = true;
            setter(start);
        }

        internal override void Apply(float eased)
        {
            if (eased == 1f) setter(end);
            else if (eased == 0f) setter(start);
            else setter(new Vector4(start.x + (end.x - start.x) * eased, start.y + (end.y - start.y) * eased,
                start.z + (end.z - start.z) * eased, start.w + (end.w - start.w) * eased));
        }

        internal override void ShiftLoop(int direction)
        {
            var step = Sub(firstEnd, firstStart);
            for (int i = 0; i < Math.Abs(direction); i++)
            {
                start = direction > 0 ? Add(start, step) : Sub(start, step);
                end = direction > 0 ? Add(end, step) : Sub(end, step);
            }
        }

        internal override void ResetLoops()
        {
            start = firstStart;
            end = firstEnd;
        }

        static Vector4 Add(Vector4 a, Vector4 b) => new Vector4(a.x + b.x, a.y + b.y, a.z + b.z, a.w + b.w);
        static Vector4 Sub(Vector4 a, Vector4 b) => new Vector4(a.x - b.x, a.y - b.y, a.z - b.z, a.w - b.w);
    }

    /// <summary>Keeps the live tweens and the DOTweenAnimation components, and steps them each frame.</summary>
    internal static class TweenManager
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static readonly List<DOTweenAnimation> animations = new List<DOTweenAnimation>();

        static TweenManager()
        {
            UnityEngine.Tweening.Ticked += Tick;
            UnityEngine.Tweening.Resetting += Reset;
        }

        internal static void Add(Tween t) => tweens.Add(t);
        internal static void Remove(Tween t)
        {
            t.active = false;
            t.isPlaying = false;
            tweens.Remove(t);
        }

        internal static void Register(DOTweenAnimation a) { if (!animations.Contains(a)) animations.Add(a); }
        internal static void Unregister(DOTweenAnimation a) => animations.Remove(a);

        static void Tick()
        {
            foreach (var t in tweens.ToArray())
                if (t.active) t.Update(t.independentUpdate ? Time.unscaledDeltaTime : Time.deltaTime);
        }

        static void Reset()
        {
            foreach (var t in tweens) { t.active = false; t.isPlaying = false; }
            tweens.Clear();
            animations.Clear();
        }

        /// <summary>The live tweens whose id (or target) is the given one; with build, the
        /// DOTweenAnimation components of that id that have no live tween build one first.</summary>
        internal static List<Tween> Find(object idOrTarget, bool build)
        {
            if (idOrTarget == null) return new List<Tween>();
            if (build && idOrTarget is string s)
                foreach (var a in animations.ToArray())
                    if (a.id == s && a != null) a.EnsureTween();
            return tweens.Where(t => t.active && (Equals(t.id, idOrTarget) || ReferenceEquals(t.target, idOrTarget))).ToList();
        }

        internal static List<Tween> ForTarget(object target) => tweens.Where(t => t.active && ReferenceEquals(t.target, target)).ToList();
    }

    /// <summary>Ease curves: position 0..1 to eased progress, exactly 0 at the start and 1 at the end.</summary>
    internal static class Eases
    {
        const float Pi = (float)Math.PI;
        /// <summary>
        /// The overshoot is fixed here, as are the elastic constants. DOTween lets each tween set
        /// its own overshoot, amplitude and period through SetEase, and this stub has no field for
        /// them.
        /// </summary>
        const float Back = 1.70158f;

        internal static float Evaluate(Ease ease, float t)
        {
            if (t <= 0) return 0;
            if (t >= 1) return 1;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1 - Cos(t * Pi / 2);
                case Ease.OutSine: return Sin(t * Pi / 2);
                case Ease.InOutSine: return (1 - Cos(Pi * t)) / 2;
                case Ease.InQuad: return t * t;
                case Ease.InOutQuad: return t < 0.5f ? 2 * t * t : 1 - Pow(2 - 2 * t, 2) / 2;
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: return 1 - Pow(1 - t, 3);
                case Ease.InOutCubic: return t < 0.5f ? 4 * t * t * t : 1 - Pow(2 - 2 * t, 3) / 2;
                case Ease.InQuart: return Pow(t, 4);
                case Ease.OutQuart: return 1 - Pow(1 - t, 4);
                case Ease.InOutQuart: return t < 0.5f ? 8 * Pow(t, 4) : 1 - Pow(2 - 2 * t, 4) / 2;
                case Ease.InExpo: return Pow(2, 10 * t - 10);
                case Ease.OutExpo: return 1 - Pow(2, -10 * t);
                case Ease.InOutExpo: return t < 0.5f ? Pow(2, 20 * t - 10) / 2 : (2 - Pow(2, 10 - 20 * t)) / 2;
                case Ease.InCirc: return 1 - Sqrt(1 - t * t);
                case Ease.OutCirc: return Sqrt(1 - (t - 1) * (t - 1));
                case Ease.InOutCirc: return t < 0.5f ? (1 - Sqrt(1 - 4 * t * t)) / 2 : (Sqrt(1 - Pow(2 - 2 * t, 2)) + 1) / 2;
                case Ease.InElastic: return -Pow(2, 10 * t - 10) * Sin((10 * t - 10.75f) * 2 * Pi / 3);
                case Ease.OutElastic: return Pow(2, -10 * t) * Sin((10 * t - 0.75f) * 2 * Pi / 3) + 1;
                case Ease.InOutElastic:
                    return t < 0.5f
                        ? -Pow(2, 20 * t - 10) * Sin((20 * t - 11.125f) * 2 * Pi / 4.5f) / 2
                        : Pow(2, 10 - 20 * t) * Sin((20 * t - 11.125f) * 2 * Pi / 4.5f) / 2 + 1;
                case Ease.InBack: return (Back + 1) * t * t * t - Back * t * t;
                case Ease.OutBack: return 1 + (Back + 1) * Pow(t - 1, 3) + Back * Pow(t - 1, 2);
                case Ease.InOutBack:
                {
                    const float b = Back * 1.525f;
                    return t < 0.5f
                        ? 4 * t * t * ((b + 1) * 2 * t - b) / 2
                        : (Pow(2 * t - 2, 2) * ((b + 1) * (2 * t - 2) + b) + 2) / 2;
                }
                case Ease.InBounce: return 1 - OutBounce(1 - t);
                case Ease.OutBounce: return OutBounce(t);
                case Ease.InOutBounce: return t < 0.5f ? (1 - OutBounce(1 - 2 * t)) / 2 : (1 + OutBounce(2 * t - 1)) / 2;
                default: return 1 - (1 - t) * (1 - t); // OutQuad, also for Unset
            }
        }

        static float OutBounce(float t)
        {
            const float n = 7.5625f, d = 2.75f;
            if (t < 1 / d) return n * t * t;
            if (t < 2 / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
            if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
            t -= 2.625f / d;
            return n * t * t + 0.984375f;
        }

        static float Sin(float x) => (float)Math.Sin(x);
        static float Cos(float x) => (float)Math.Cos(x);
        static float Sqrt(float x) => (float)Math.Sqrt(Math.Max(0, x));
        static float Pow(float x, float p) => (float)Math.Pow(x, p);
    }
}

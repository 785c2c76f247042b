// Stand-in for the DOTween plug-in (DG.Tweening): the DO... shortcuts on Transform, Image, Text and
// SpriteRenderer, the chained settings (SetEase, SetLoops, SetDelay, SetUpdate, OnComplete) and the
// static DOTween controls by id. DG.Tweening.Core and DG.Tweening.Plugins.Options are only imported.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class DOTween
    {
        /// <summary>Rewinds and plays every tween with this id (or target); returns how many.</summary>
        public static int Restart(object targetOrId, bool includeDelay = true, float changeDelayTo = -1)
        {
            var found = TweenManager.Find(targetOrId, true);
            foreach (var t in found) t.Restart(includeDelay, changeDelayTo);
            return found.Count;
        }

        public static int Play(object targetOrId)
        {
            var found = TweenManager.Find(targetOrId, true);
            foreach (var t in found) t.Play();
            return found.Count;
        }

        public static int Pause(object targetOrId)
        {
            var found = TweenManager.Find(targetOrId, false);
            foreach (var t in found) t.Pause();
            return found.Count;
        }

        /// <summary>Plays backwards to the start, where onRewind fires (also when already there).</summary>
        public static int PlayBackwards(object targetOrId)
        {
            var found = TweenManager.Find(targetOrId, true);
            foreach (var t in found) t.PlayBackwards();
            return found.Count;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            t.easeCurve = null;
            return t;
        }

        /// <summary>The curve gives the eased progress; a null or empty curve leaves the ease as it was.</summary>
        public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween
        {
            if (animCurve != null && animCurve.length > 0) t.easeCurve = animCurve;
            return t;
        }

        /// <summary>loops -1 repeats forever.</summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (t.startupDone) return t;
            t.loops = loops < 0 ? -1 : Math.Max(1, loops);
            t.loopType = loopType;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (t.startupDone) return t;
            t.delay = Math.Max(0, delay);
            return t;
        }

        /// <summary>true: the tween runs on unscaled time, so it moves while Time.timeScale is 0.</summary>
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            t.independentUpdate = isIndependentUpdate;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        static Vector4 V(float x) => new Vector4(x, 0, 0, 0);
        static Vector4 V(Color c) => new Vector4(c.r, c.g, c.b, c.a);
        static Color C(Vector4 v) => new Color(v.x, v.y, v.z, v.w);

        /// <summary>Each axis of the end rotation is taken the short way round from the start.</summary>
        internal static Vector4 ShortestAngles(Vector4 s, Vector4 e) =>
            new Vector4(s.x + Mathf.DeltaAngle(s.x, e.x), s.y + Mathf.DeltaAngle(s.y, e.y), s.z + Mathf.DeltaAngle(s.z, e.z), 0);

        // Transform ------------------------------------------------------------------------
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration) =>
            new Tweener(target, () => target.position, v => target.position = v, endValue, duration);

        public static Tweener DOMoveX(this Transform target, float endValue, float duration) =>
            new Tweener(target, () => V(target.position.x), v => { var p = target.position; p.x = v.x; target.position = p; }, V(endValue), duration);

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration) =>
            new Tweener(target, () => target.localPosition, v => target.localPosition = v, endValue, duration);

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration) =>
            new Tweener(target, () => V(target.localPosition.x), v => { var p = target.localPosition; p.x = v.x; target.localPosition = p; }, V(endValue), duration);

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration) =>
            new Tweener(target, () => V(target.localPosition.y), v => { var p = target.localPosition; p.y = v.x; target.localPosition = p; }, V(endValue), duration);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            new Tweener(target, () => target.localScale, v => target.localScale = v, endValue, duration);

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration) =>
            new Tweener(target, () => target.localEulerAngles, v => target.localRotation = Quaternion.Euler(v), endValue, duration) { adjustEnd = ShortestAngles };

        // UI and sprites -------------------------------------------------------------------
        public static Tweener DOColor(this Image target, Color endValue, float duration) =>
            new Tweener(target, () => V(target.color), v => target.color = C(v), V(endValue), duration);

        public static Tweener DOFade(this Text target, float endValue, float duration) =>
            new Tweener(target, () => V(target.color.a), v => { var c = target.color; c.a = v.x; target.color = c; }, V(endValue), duration);

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration) =>
            new Tweener(target, () => V(target.color.a), v => { var c = target.color; c.a = v.x; target.color = c; }, V(endValue), duration);

        /// <summary>Types the string in: the text grows char by char and ends as the full string.</summary>
        public static Tweener DOText(this Text target, string endValue, float duration) =>
            new Tweener(target, () => V(0), v => target.text = TypedPart(endValue, v.x), V(1), duration);

        internal static string TypedPart(string s, float progress)
        {
            s ??= "";
            if (progress >= 1) return s;
            return s.Substring(0, Mathf.Clamp((int)(s.Length * progress), 0, s.Length));
        }

        /// <summary>Kills the tweens of this target, completing them first when asked; returns how many.</summary>
        public static int DOKill(this Component target, bool complete = false)
        {
            var found = TweenManager.ForTarget(target);
            foreach (var t in found) t.Kill(complete);
            return found.Count;
        }
    }
}

namespace DG.Tweening.Core { }

namespace DG.Tweening.Plugins.Options { }

// Stand-in for the DOTween Pro component DOTweenAnimation (DG.Tweening): inspector fields set by
// prefab JSON; it builds its tween on Start (or earlier, when a DO... method or DOTween.X(id) needs
// it), animates its target by animationType and raises its UnityEvents.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>
    /// Only the types in its enum are supported here; DOTween Pro's animation component also offers
    /// punch, shake, camera and UI size animations, which this stub lacks.
    /// </summary>
    public class DOTweenAnimation : MonoBehaviour
    {
        /// <summary>What is animated: None only keeps time (callbacks still fire).</summary>
        public enum AnimationType { None, Move, LocalMove, Rotate, LocalRotate, Scale, Color, Fade, Text, FillAmount }

        public string id = "";
        public AnimationType animationType;
        /// <summary>What is animated; null means this component's own GameObject.</summary>
        public Component target;
        public float duration = 1;
        public float delay;
        public Ease easeType = Ease.OutQuad;
        public int loops = 1;
        public LoopType loopType;
        public bool autoPlay = true;
        public bool autoKill = true;
        public bool isFrom;
        public bool isRelative;
        public bool isIndependentUpdate;
        public float endValueFloat;
        public Vector3 endValueV3;
        public Color endValueColor = new Color(1, 1, 1, 1);
        public string endValueString = "";

        public bool hasOnComplete;
        public bool hasOnRewind;
        public UnityEvent onStart = new UnityEvent();
        public UnityEvent onPlay = new UnityEvent();
        public UnityEvent onUpdate = new UnityEvent();
        public UnityEvent onStepComplete = new UnityEvent();
        public UnityEvent onComplete = new UnityEvent();
        public UnityEvent onRewind = new UnityEvent();

        Tween tween;
        Vector4? firstStart;

        void Awake() => TweenManager.Register(this);

        void Start()
        {
            if (tween == null) Build(autoPlay);
        }

        void OnDestroy()
        {
            TweenManager.Unregister(this);
            if (tween != null && tween.active) TweenManager.Remove(tween);
        }

        public void DORestart()
        {
            EnsureTween();
            tween.Restart(true, -1);
        }

        public void DOPlay()
        {
            EnsureTween();
            tween.Play();
        }

        public void DOPlayForward()
        {
            EnsureTween();
            tween.PlayForward();
        }

        public void DOPlayBackwards()
        {
            EnsureTween();
            tween.PlayBackwards();
        }

        /// <summary>Builds a paused tween when there is no live one (not built yet, or killed).</summary>
        internal void EnsureTween()
        {
            if (tween == null || !tween.active) Build(false);
        }

        void Build(bool play)
        {
            var t = MakeTweener();
            t.id = string.IsNullOrEmpty(id) ? null : id;
            t.delay = Math.Max(0, delay);
            t.loops = loops < 0 ? -1 : Math.Max(1, loops);
            t.loopType = loopType;
            t.ease = easeType;
            t.autoKill = autoKill;
            t.independentUpdate = isIndependentUpdate;
            t.relative = isRelative;
            t.onStart = () => onStart?.Invoke();
            t.onPlay = () => onPlay?.Invoke();
            t.onUpdate = () => onUpdate?.Invoke();
            t.onStepComplete = () => onStepComplete?.Invoke();
            t.onComplete = () => onComplete?.Invoke();
            t.onRewind = () => onRewind?.Invoke();
            if (isFrom) t.SetFrom();
            else
            {
                // A rebuilt tween starts where the first one did, so playing it back still returns there.
                t.fixedStart = firstStart;
                t.startCaptured = s => firstStart ??= s;
            }
            t.isPlaying = play;
            tween = t;
        }

        Tweener MakeTweener()
        {
            var c = target != null ? target : transform;
            var tr = c.transform;
            switch (animationType)
            {
                case AnimationType.Move:
                    return new Tweener(tr, () => tr.position, v => tr.position = v, endValueV3, duration);
                case AnimationType.LocalMove:
                    return new Tweener(tr, () => tr.localPosition, v => tr.localPosition = v, endValueV3, duration);
                case AnimationType.Rotate:
                    return new Tweener(tr, () => tr.eulerAngles, v => tr.rotation = Quaternion.Euler(v), endValueV3, duration) { adjustEnd = ShortcutExtensions.ShortestAngles };
                case AnimationType.LocalRotate:
                    return new Tweener(tr, () => tr.localEulerAngles, v => tr.localRotation = Quaternion.Euler(v), endValueV3, duration) { adjustEnd = ShortcutExtensions.ShortestAngles };
                case AnimationType.Scale:
                    return new Tweener(tr, () => tr.localScale, v => tr.localScale = v, endValueV3, duration);
                case AnimationType.Color:
                {
                    var end = new Vector4(endValueColor.r, endValueColor.g, endValueColor.b, endValueColor.a);
                    if (Find<Graphic>(c) is Graphic g)
                        return new Tweener(g, () => Col(g.color), v => g.color = Col(v), end, duration);
                    if (Find<SpriteRenderer>(c) is SpriteRenderer sr)
                        return new Tweener(sr, () => Col(sr.color), v => sr.color = Col(v), end, duration);
                    break;
                }
                case AnimationType.Fade:
                {
                    var end = new Vector4(endValueFloat, 0, 0, 0);
                    if (Find<CanvasGroup>(c) is CanvasGroup cg)
                        return new Tweener(cg, () => new Vector4(cg.alpha, 0, 0, 0), v => cg.alpha = v.x, end, duration);
                    if (Find<Graphic>(c) is Graphic g)
                        return new Tweener(g, () => new Vector4(g.color.a, 0, 0, 0), v => { var k = g.color; k.a = v.x; g.color = k; }, end, duration);
                    if (Find<SpriteRenderer>(c) is SpriteRenderer sr)
                        return new Tweener(sr, () => new Vector4(sr.color.a, 0, 0, 0), v => { var k = sr.color; k.a = v.x; sr.color = k; }, end, duration);
                    break;
                }
                case AnimationType.Text:
                    if (Find<Text>(c) is Text text)
                    {
                        var s = endValueString;
                        return new Tweener(text, () => new Vector4(0, 0, 0, 0), v => text.text = ShortcutExtensions.TypedPart(s, v.x), new Vector4(1, 0, 0, 0), duration);
                    }
                    break;
                case AnimationType.FillAmount:
                    if (Find<Image>(c) is Image image)
                        return new Tweener(image, () => new Vector4(image.fillAmount, 0, 0, 0), v => image.fillAmount = v.x, new Vector4(endValueFloat, 0, 0, 0), duration);
                    break;
            }
            // None, or no component to animate: the tween only keeps time for the callbacks.
            return new Tweener(this, () => new Vector4(0, 0, 0, 0), v => { }, new Vector4(1, 0, 0, 0), duration);
        }

        static T Find<T>(Component c) where T : Component => c as T ?? c.GetComponent<T>();
        static Vector4 Col(Color c) => new Vector4(c.r, c.g, c.b, c.a);
        static Color Col(Vector4 v) => new Color(v.x, v.y, v.z, v.w);
    }
}

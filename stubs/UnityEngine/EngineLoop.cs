// Stand-in for the Unity player loop: EngineLoop.Step() plays one frame with a fixed deltaTime
// (no wall clock), so runs and tests repeat exactly. Also Time, coroutines and yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class EngineLoop
    {
        public const float FrameTime = 0.02f;
        static readonly List<(Object obj, float due)> destroyQueue = new List<(Object, float)>();
        internal static readonly List<Action> EndOfFrame = new List<Action>();
        internal static bool InFrame;

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if (destroyQueue.Any(d => ReferenceEquals(d.obj, obj) && d.due <= Time.time + delay)) return;
            destroyQueue.Add((obj, Time.time + delay));
        }

        /// <summary>Plays the given number of frames.</summary>
        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++) StepOne();
        }

        /// <summary>Plays frames until the condition holds, at most maxFrames; true if it held.</summary>
        public static bool StepUntil(Func<bool> condition, int maxFrames = 10000)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                StepOne();
            }
            return condition();
        }

        static void StepOne()
        {
            InFrame = true;
            Time.Advance(FrameTime);
            RunStarts();
            // FixedUpdate runs exactly once per frame here, whenever timeScale is above zero, and
            // fixedDeltaTime is never read. Unity instead runs FixedUpdate zero or more times per
            // frame in fixedDeltaTime steps, and reports Time.deltaTime as fixedDeltaTime inside
            // it.
            if (Time.timeScale > 0)
                foreach (var mb in Snapshot("FixedUpdate")) mb.CallMessage("FixedUpdate", null);
            RunStarts();
            foreach (var mb in Snapshot("Update")) mb.CallMessage("Update", null);
            foreach (var mb in MonoBehaviour.All.ToList())
            {
                if (mb.destroyed) continue;
                mb.RunInvokes();
                foreach (var c in mb.coroutines.ToList()) if (!mb.destroyed && mb.go.activeInHierarchy) c.Tick(false);
                mb.coroutines.RemoveAll(c => c.Done);
            }
            Tweening.Tick();
            foreach (var mb in Snapshot("LateUpdate")) mb.CallMessage("LateUpdate", null);
            foreach (var mb in MonoBehaviour.All.ToList())
            {
                foreach (var c in mb.coroutines.ToList()) if (!mb.destroyed) c.Tick(true);
                mb.coroutines.RemoveAll(c => c.Done);
            }
            var end = EndOfFrame.ToList(); EndOfFrame.Clear();
            foreach (var a in end) a();
            foreach (var d in destroyQueue.Where(d => d.due <= Time.time).ToList())
            {
                destroyQueue.Remove(d);
                d.obj.DestroyNow();
            }
            InFrame = false;
            SceneManagement.SceneManager.RunPendingLoads();
        }

        static void RunStarts()
        {
            for (bool again = true; again;)
            {
                again = false;
                foreach (var mb in MonoBehaviour.All.ToList())
                    if (!mb.started && mb.Runnable) { mb.RunStart(); again = true; }
            }
        }

        static IEnumerable<MonoBehaviour> Snapshot(string message) =>
            MonoBehaviour.All.Where(mb => mb.HasMessage(message)).ToList().Where(mb => mb.Runnable && mb.started);

        /// <summary>Raises OnApplicationQuit on every live script.</summary>
        public static void Quit()
        {
            foreach (var mb in MonoBehaviour.All.ToList()) if (mb.Runnable) mb.CallMessage("OnApplicationQuit", null);
        }

        /// <summary>Destroys every object and resets time: a fresh start for the next test.</summary>
        public static void Reset()
        {
            foreach (var go in GameObject.Live.Where(g => g.transform.parent == null).ToList()) go.DestroyNow();
            GameObject.Live.Clear();
            MonoBehaviour.All.Clear();
            destroyQueue.Clear();
            EndOfFrame.Clear();
            Tweening.Reset();
            Resources.ClearCache();
            SceneManagement.SceneManager.Reset();
            Time.Reset();
        }
    }

    /// <summary>Hook for the tween stand-in, which runs after the coroutines of each frame.</summary>
    public static class Tweening
    {
        public static event Action Ticked;
        public static event Action Resetting;
        internal static void Tick() => Ticked?.Invoke();
        internal static void Reset() => Resetting?.Invoke();
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        /// <summary>
        /// Here this follows the stepped frame time, so it stands still between Step calls. In
        /// Unity it reads the real clock and keeps running even when no frame is played.
        /// </summary>
        public static float realtimeSinceStartup => unscaledTime;
        public static float fixedDeltaTime { get; set; } = EngineLoop.FrameTime;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }
        static float levelLoadTime;

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
        }
        internal static void LevelLoaded() => levelLoadTime = time;
        internal static void Reset()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = levelLoadTime = 0;
            frameCount = 0;
            timeScale = 1;
            fixedDeltaTime = EngineLoop.FrameTime;
        }
    }

    public class YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
        public event Action<AsyncOperation> completed;
        internal void Complete()
        {
            progress = 1f;
            isDone = true;
            completed?.Invoke(this);
        }
    }

    /// <summary>A running coroutine: a stack of iterators and what the top one waits for.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal readonly IEnumerator Root;
        internal string MethodName;
        object waitingOn;
        float waitUntil;
        int waitFrame;
        internal bool Done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            Root = routine;
            MethodName = routine.GetType().Name.Split('>')[0].TrimStart('<');
            stack.Push(routine);
        }

        internal void Stop() { Done = true; stack.Clear(); }

        internal void Tick(bool endOfFrame)
        {
            if (Done) return;
            if ((waitingOn is WaitForEndOfFrame) != endOfFrame) return;
            if (Time.frameCount <= waitFrame && !(waitingOn is WaitForEndOfFrame)) return;
            switch (waitingOn)
            {
                case WaitForSeconds _ when Time.time < waitUntil: return;
                case Coroutine c when !c.Done: return;
                case AsyncOperation a when !a.isDone: return;
                case IEnumerator e when e is CustomYieldInstruction y && y.keepWaiting: return;
            }
            Advance();
        }

        internal void Advance()
        {
            waitingOn = null;
            while (!Done && stack.Count > 0)
            {
                var top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Stop(); return; }
                if (Done) return;
                if (!more) { stack.Pop(); continue; }
                var y = top.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { stack.Push(nested); continue; }
                waitingOn = y;
                waitFrame = Time.frameCount;
                if (y is WaitForSeconds w) waitUntil = Time.time + w.seconds;
                if (y is CustomYieldInstruction cy && !cy.keepWaiting) { waitingOn = null; }
                return;
            }
            Done = true;
        }
    }
}

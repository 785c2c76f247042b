// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour: component lookup, enabling,
// the script lifecycle (Awake, OnEnable, Start, Update..., OnDisable, OnDestroy), coroutines and
// Invoke by method name, all driven by EngineLoop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject { get => go; internal set => go = value; }
        public Transform transform => go.transform;
        public override string name { get => go != null ? go.name : base.name; set { if (go != null) go.name = value; else base.name = value; } }
        public string tag { get => go.tag; set => go.tag = value; }
        public bool CompareTag(string tag) => go.CompareTag(tag);

        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(Type type) => go.GetComponent(type);
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();

        internal override void DestroyNow()
        {
            if (destroyed) return;
            // Destroying a Transform here destroys its whole GameObject. Unity refuses to destroy
            // a Transform component and logs an error instead.
            if (this is Transform) { go.DestroyNow(); return; }
            if (this is MonoBehaviour mb) mb.Teardown(go.activeInHierarchy);
            destroyed = true;
            go.RemoveComponent(this);
        }
    }

    public class Behaviour : Component
    {
        internal bool enabledRaw = true;
        public bool enabled
        {
            get => enabledRaw;
            set
            {
                if (enabledRaw == value) return;
                enabledRaw = value;
                if (this is MonoBehaviour mb && go != null && go.activeInHierarchy) mb.EnabledChanged(value);
            }
        }
        public bool isActiveAndEnabled => enabledRaw && go != null && go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal static readonly List<MonoBehaviour> All = new List<MonoBehaviour>();
        internal bool awoken, started, onEnabledCalled;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal readonly List<InvokeEntry> invokes = new List<InvokeEntry>();

        // Lifecycle -----------------------------------------------------------------------
        internal void Wake()
        {
            if (destroyed) return;
            if (!awoken)
            {
                awoken = true;
                All.Add(this);
                CallMessage("Awake", null);
                if (destroyed || !go.activeInHierarchy) return;
            }
            if (enabledRaw && !onEnabledCalled)
            {
                onEnabledCalled = true;
                CallMessage("OnEnable", null);
            }
        }

        internal void Sleep()
        {
            StopAllCoroutines();
            if (onEnabledCalled) { onEnabledCalled = false; CallMessage("OnDisable", null); }
        }

        internal void EnabledChanged(bool now)
        {
            if (now) Wake();
            else if (onEnabledCalled) { onEnabledCalled = false; CallMessage("OnDisable", null); }
        }

        internal void Teardown(bool wasActive)
        {
            if (wasActive) Sleep();
            coroutines.Clear();
            invokes.Clear();
            if (awoken) CallMessage("OnDestroy", null);
            All.Remove(this);
        }

        internal bool Runnable => !destroyed && awoken && enabledRaw && go.activeInHierarchy;

        internal void RunStart()
        {
            started = true;
            var r = CallMessage("Start", null);
            if (r is IEnumerator e) StartCoroutine(e);
        }

        static readonly Dictionary<(Type, string), MethodInfo> messageCache = new Dictionary<(Type, string), MethodInfo>();
        internal static MethodInfo FindMessage(Type type, string name)
        {
            lock (messageCache)
            {
                if (messageCache.TryGetValue((type, name), out var m)) return m;
                for (var t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethod)
                        .OrderBy(x => x.GetParameters().Length).FirstOrDefault();
                messageCache[(type, name)] = m;
                return m;
            }
        }
        internal bool HasMessage(string name) => FindMessage(GetType(), name) != null;

        internal object CallMessage(string name, object arg)
        {
            var m = FindMessage(GetType(), name);
            if (m == null) return null;
            var ps = m.GetParameters();
            try
            {
                return m.Invoke(this, ps.Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        // Coroutines ----------------------------------------------------------------------
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) return null;
            if (go == null || !go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(this, routine);
            coroutines.Add(c);
            c.Advance();
            return c;
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null) { routine.Stop(); coroutines.Remove(routine); } }
        public void StopCoroutine(IEnumerator routine)
        {
            foreach (var c in coroutines.Where(c => c.Root == routine).ToList()) StopCoroutine(c);
        }
        public void StopAllCoroutines()
        {
            foreach (var c in coroutines.ToList()) c.Stop();
            coroutines.Clear();
        }

        // Invoke --------------------------------------------------------------------------
        internal class InvokeEntry { public string method; public float due; public float repeat; }
        public void Invoke(string methodName, float time) => invokes.Add(new InvokeEntry { method = methodName, due = Time.time + time, repeat = -1 });
        /// <summary>
        /// A repeatRate of zero or less makes this a one-shot entry in RunInvokes, which fires once
        /// and is removed. Unity rejects a repeat rate that small with an exception.
        /// </summary>
        public void InvokeRepeating(string methodName, float time, float repeatRate) => invokes.Add(new InvokeEntry { method = methodName, due = Time.time + time, repeat = repeatRate });
        public void CancelInvoke() => invokes.Clear();

        internal void RunInvokes()
        {
            foreach (var i in invokes.ToList())
            {
                if (destroyed) return;
                if (!invokes.Contains(i) || Time.time < i.due) continue;
                if (i.repeat > 0) i.due += i.repeat; else invokes.Remove(i);
                if (go.activeInHierarchy) CallMessage(i.method, null);
            }
        }
    }
}

// Stand-in for the MoreMountains Tools event system: MMEventManager dispatches a triggered event to
// every listener registered for its type; MMGameEvent is the named general-purpose event.
using System;
using System.Collections.Generic;

namespace MoreMountains.Tools
{
    public interface MMEventListenerBase { }

    public interface MMEventListener<T> : MMEventListenerBase
    {
        void OnMMEvent(T eventType);
    }

    public static class MMEventManager
    {
        static readonly Dictionary<Type, List<MMEventListenerBase>> subscribers = new Dictionary<Type, List<MMEventListenerBase>>();

        public static void AddListener<T>(MMEventListener<T> listener)
        {
            if (listener == null) return;
            if (!subscribers.TryGetValue(typeof(T), out var list)) subscribers[typeof(T)] = list = new List<MMEventListenerBase>();
            if (!Has(list, listener)) list.Add(listener);
        }

        public static void RemoveListener<T>(MMEventListener<T> listener)
        {
            if (subscribers.TryGetValue(typeof(T), out var list)) list.RemoveAll(l => ReferenceEquals(l, listener));
        }

        /// <summary>Calls OnMMEvent on each listener of T registered when the dispatch began and
        /// still registered at its turn, so listeners may start or stop listening meanwhile.</summary>
        public static void TriggerEvent<T>(T newEvent)
        {
            if (!subscribers.TryGetValue(typeof(T), out var list) || list.Count == 0) return;
            foreach (var listener in list.ToArray())
                if (Has(list, listener)) ((MMEventListener<T>)listener).OnMMEvent(newEvent);
        }

        // By reference: a destroyed UnityEngine.Object compares equal to every other destroyed one.
        static bool Has(List<MMEventListenerBase> list, MMEventListenerBase listener) => list.Exists(l => ReferenceEquals(l, listener));
    }

    public static class MMEventRegister
    {
        public static void MMEventStartListening<T>(this MMEventListener<T> caller) => MMEventManager.AddListener(caller);
        public static void MMEventStopListening<T>(this MMEventListener<T> caller) => MMEventManager.RemoveListener(caller);
    }

    /// <summary>A general event identified by its name ("Save", "Load", "PickUp", "EnemyDeath"...).</summary>
    public struct MMGameEvent
    {
        public string EventName;
        public MMGameEvent(string newName) { EventName = newName; }
        public static void Trigger(string newName) => MMEventManager.TriggerEvent(new MMGameEvent(newName));
    }
}

// Stand-in for the Unity engine's UnityEngine.Object: names, instance ids, "== null" once
// destroyed, Instantiate (deep copy of a hierarchy's serialized fields) and Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Instance ids come from a static counter, and a destroyed flag makes an object compare equal
    /// to null and convert to false, which the ==, Equals and bool operators all consult; Destroy
    /// only hands the object to EngineLoop, which sets the flag later through DestroyNow.
    /// Instantiate goes through Clone: a plain object gets its serialized fields copied, while a
    /// GameObject or component has its whole hierarchy rebuilt by Cloner, which records each
    /// source-to-copy pair in a map so that references inside the tree point at the copies before
    /// the new root is registered and activated.
    /// </summary>
    public class Object
    {
        static int nextId = 1;
        readonly int instanceId = nextId++;
        internal bool destroyed;
        string objectName = "";

        public virtual string name { get => objectName; set => objectName = value ?? ""; }
        public HideFlags hideFlags { get; set; }
        public int GetInstanceID() => instanceId;
        public override int GetHashCode() => instanceId;
        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);
        public override string ToString() => name + " (" + GetType().FullName + ")";

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static implicit operator bool(Object o) => !IsNull(o);
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            EngineLoop.ScheduleDestroy(obj, t);
        }
        internal virtual void DestroyNow() { destroyed = true; }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            // A child object makes its root persistent in this stub, while Unity accepts only root
            // GameObjects or components on them and logs a warning for anything else.
            if (go != null) go.transform.root.gameObject.persistent = true;
        }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object FindObjectOfType(Type type) => FindObjectOfType(type, false);
        public static Object FindObjectOfType(Type type, bool includeInactive) => FindObjectsOfType(type, includeInactive).FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T), false).Cast<T>().ToArray();
        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object => FindObjectsOfType(typeof(T), includeInactive).Cast<T>().ToArray();
        public static Object[] FindObjectsOfType(Type type, bool includeInactive)
        {
            var found = new List<Object>();
            foreach (var go in GameObject.Live.ToArray())
            {
                if (go.destroyed || !(includeInactive || go.activeInHierarchy)) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                foreach (var c in go.components)
                    if (type.IsInstanceOfType(c) && (includeInactive || !(c is Behaviour b) || b.enabled)) found.Add(c);
            }
            return found.ToArray();
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent, false);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Instantiate((Object)original, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Instantiate((Object)original, position, rotation, parent);
        public static Object Instantiate(Object original) => Clone(original, null, false, null);
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) => Clone(original, parent, instantiateInWorldSpace, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Clone(original, null, true, (position, rotation));
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) => Clone(original, parent, true, (position, rotation));

        static Object Clone(Object original, Transform parent, bool worldSpace, (Vector3, Quaternion)? placement)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            if (!(original is GameObject) && !(original is Component))
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                var plain = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
                Cloner.CopySerializedFields(original, copy, plain);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var sourceGo = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var root = Cloner.CloneTree(sourceGo, map);
            root.name = sourceGo.name + "(Clone)";
            var t = root.transform;
            var src = sourceGo.transform;
            if (parent != null)
            {
                t.SetParentRaw(parent);
                if (worldSpace && placement == null) { t.position = src.position; t.rotation = src.rotation; }
            }
            if (placement != null) { t.position = placement.Value.Item1; t.rotation = placement.Value.Item2; }
            root.Register(false);
            root.ActivateTree();
            return original is GameObject ? root : (Object)map[original];
        }
    }

    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }

    /// <summary>Copies what Unity serializes: public or [SerializeField] fields, deep for
    /// [Serializable] classes, arrays and lists; references into the copied tree point at the copy.</summary>
    internal static class Cloner
    {
        internal static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            var pairs = new List<(Component, Component)>();
            var root = CloneNode(src, map, pairs);
            foreach (var (from, to) in pairs)
                if (!(from is Transform)) CopySerializedFields(from, to, map);
            return root;
        }

        static GameObject CloneNode(GameObject src, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var go = new GameObject(src.name, src.transform is RectTransform, true);
            go.activeSelfRaw = src.activeSelf;
            go.tag = src.tag;
            go.layer = src.layer;
            map[src] = go;
            src.transform.CopyLocalTo(go.transform);
            map[src.transform] = go.transform;
            foreach (var c in src.components)
            {
                if (c is Transform) continue;
                var copy = go.AddComponentRaw(c.GetType());
                if (c is Behaviour b) ((Behaviour)copy).enabledRaw = b.enabled;
                map[c] = copy;
                pairs.Add((c, copy));
            }
            foreach (Transform child in src.transform)
            {
                var cgo = CloneNode(child.gameObject, map, pairs);
                cgo.transform.SetParentRaw(go.transform);
            }
            return go;
        }

        internal static IEnumerable<FieldInfo> SerializedFields(Type t)
        {
            for (; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized) continue;
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField), true) || EngineProperty(f)) && IsSerializableField(f.FieldType)) yield return f;
                }
        }

        /// <summary>As Unity's serializer does for a new object: null arrays and lists become empty
        /// and null [Serializable] class fields get an instance.</summary>
        internal static void InitSerializedDefaults(object target, int depth = 7)
        {
            // Stops after seven nested levels, while Unity's serializer goes down to ten.
            if (depth <= 0) return;
            foreach (var f in SerializedFields(target.GetType()))
            {
                if (f.GetValue(target) != null) continue;
                var t = f.FieldType;
                if (t.IsArray) f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(target, Activator.CreateInstance(t));
                else if (!t.IsValueType && t != typeof(string) && !typeof(Object).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                {
                    var value = Activator.CreateInstance(t, true);
                    InitSerializedDefaults(value, depth - 1);
                    f.SetValue(target, value);
                }
            }
        }

        internal static void CopySerializedFields(object from, object to, Dictionary<object, object> map)
        {
            foreach (var f in SerializedFields(from.GetType()))
                f.SetValue(to, CloneValue(f.GetValue(from), f.FieldType, map));
        }

        static object CloneValue(object value, Type type, Dictionary<object, object> map)
        {
            if (value == null) return null;
            if (value is Object o) return map.TryGetValue(o, out var m) ? m : o;
            var vt = value.GetType();
            if (vt.IsPrimitive || vt.IsEnum || value is string || value is Delegate) return value;
            if (value is Array arr)
            {
                var et = vt.GetElementType();
                var copy = Array.CreateInstance(et, arr.Length);
                for (int i = 0; i < arr.Length; i++) copy.SetValue(CloneValue(arr.GetValue(i), et, map), i);
                return copy;
            }
            if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(vt);
                var et = vt.GetGenericArguments()[0];
                foreach (var e in (IList)value) list.Add(CloneValue(e, et, map));
                return list;
            }
            if (vt.IsDefined(typeof(SerializableAttribute), false) && vt.Namespace != "System")
            {
                // Two fields holding the same class instance get one shared copy here through the
                // map, while Unity serializes such classes by value, so after Instantiate each
                // field holds its own copy.
                if (!vt.IsValueType && map.TryGetValue(value, out var done)) return done;
                var copy = Activator.CreateInstance(vt, true);
                if (!vt.IsValueType) map[value] = copy;
                CopySerializedFields(value, copy, map);
                return copy;
            }
            return value;
        }

        /// <summary>The engine stand-in keeps inspector state in auto-properties; Unity serializes it.</summary>
        static bool EngineProperty(FieldInfo f) =>
            f.Name.EndsWith("k__BackingField") && f.DeclaringType.Namespace != null && (f.DeclaringType.Namespace.StartsWith("UnityEngine") || f.DeclaringType.Namespace == "TMPro");

        static bool IsSerializableField(Type t)
        {
            if (t.IsArray) t = t.GetElementType();
            else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) t = t.GetGenericArguments()[0];
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t == typeof(object) || t.IsArray) return false;
            return t.IsDefined(typeof(SerializableAttribute), false) && (t.Namespace != "System" || t == typeof(decimal));
        }
    }
}

// Stand-in for UnityEngine.GameObject: live objects of the loaded scenes (Find, tags, layers,
// activation with OnEnable/OnDisable, components) and prefab assets read from Assets/Resources.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> Live = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfRaw = true;
        internal bool isAsset;
        internal bool persistent;
        internal bool registered;
        Transform t;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false, false) { Register(true); }
        internal GameObject(string name, bool rect, bool unregistered)
        {
            this.name = name;
            t = rect ? new RectTransform() : new Transform();
            t.gameObject = this;
            components.Add(t);
        }

        /// <summary>Makes this tree part of the running scene; new scripts wake when active.</summary>
        internal void Register(bool activate)
        {
            foreach (var go in transform.SelfAndDescendants().Select(x => x.gameObject))
            {
                if (go.registered) continue;
                go.registered = true;
                go.isAsset = false;
                go.scene = SceneManagement.SceneManager.GetActiveScene();
                Live.Add(go);
            }
            if (activate) ActivateTree();
        }

        internal void ActivateTree()
        {
            foreach (var x in transform.SelfAndDescendants().ToList())
                if (x.gameObject.activeInHierarchy)
                    foreach (var c in x.gameObject.components.ToList()) (c as MonoBehaviour)?.Wake();
        }

        public Transform transform => t;
        public GameObject gameObject => this;
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public SceneManagement.Scene scene { get; internal set; }
        public bool activeSelf => activeSelfRaw;
        public bool activeInHierarchy => !destroyed && registered && activeSelfRaw && (t.parent == null || t.parent.gameObject.activeInHierarchy);
        /// <summary>
        /// This is a plain string compare. Unity also reports an error when the tag is not defined
        /// in the project.
        /// </summary>
        public bool CompareTag(string tag) => this.tag == tag;

        public void SetActive(bool value)
        {
            if (activeSelfRaw == value) return;
            var before = transform.SelfAndDescendants().Select(x => (x.gameObject, x.gameObject.activeInHierarchy)).ToList();
            activeSelfRaw = value;
            ApplyActivation(before);
        }

        internal static void ApplyActivation(List<(GameObject go, bool wasActive)> before)
        {
            foreach (var (go, was) in before)
            {
                bool now = go.activeInHierarchy;
                if (now == was) continue;
                foreach (var c in go.components.ToList())
                    if (c is MonoBehaviour mb) { if (now) mb.Wake(); else mb.Sleep(); }
            }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform)) return t;
            if (type == typeof(RectTransform))
            {
                if (t is RectTransform) return t;
                var rt = new RectTransform();
                t.CopyLocalTo(rt);
                rt.gameObject = this;
                rt.ReplaceTransform(t);
                components[components.IndexOf(t)] = rt;
                t = rt;
                return rt;
            }
            var c = AddComponentRaw(type);
            if (activeInHierarchy) (c as MonoBehaviour)?.Wake();
            return c;
        }

        internal Component AddComponentRaw(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            Cloner.InitSerializedDefaults(c);
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        internal void RemoveComponent(Component c) => components.Remove(c);

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
        public T[] GetComponents<T>() => GetComponents(typeof(T)).Cast<T>().ToArray();
        public Component[] GetComponents(Type type) => components.Where(c => type.IsInstanceOfType(c) && !c.destroyed).ToArray();

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        public Component GetComponentInChildren(Type type, bool includeInactive) => ComponentsInChildren(type, includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => ComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
        /// <summary>As Unity does, the object itself is searched even when inactive.</summary>
        IEnumerable<Component> ComponentsInChildren(Type type, bool includeInactive) =>
            transform.SelfAndDescendants(x => includeInactive || x == transform || x.gameObject.IsActiveForSearch).SelectMany(x => x.gameObject.GetComponents(type));
        bool IsActiveForSearch => registered ? activeInHierarchy : activeSelfRaw && (t.parent == null || t.parent.gameObject.IsActiveForSearch);

        public T GetComponentInParent<T>() => (T)(object)GetComponentInParent(typeof(T));
        public Component GetComponentInParent(Type type)
        {
            for (var x = transform; x != null; x = x.parent)
                if (x.gameObject.IsActiveForSearch || x == transform) { var c = x.gameObject.GetComponent(type); if (c != null) return c; }
            return null;
        }
        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            // The options argument is ignored, and nothing is reported when no script handles the
            // message. Unity logs an error for RequireReceiver, which is the default of the
            // two-argument overload.
            foreach (var c in components.OfType<MonoBehaviour>().ToList()) c.CallMessage(methodName, value);
        }

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            // Only a MeshFilter and a MeshRenderer are added, with no mesh assigned. Unity's
            // primitives also get a built-in mesh and a matching collider.
            var go = new GameObject(type.ToString());
            go.AddComponent<MeshFilter>();
            go.AddComponent<MeshRenderer>();
            return go;
        }

        /// <summary>Active objects only. A name with '/' is a path: from a root object when it starts
        /// with '/', else from an object anywhere in the hierarchy.</summary>
        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                var parts = name.TrimStart('/').Split(new[] { '/' }, 2);
                foreach (var start in Live.Where(g => g.activeInHierarchy && g.name == parts[0] && (!name.StartsWith("/") || g.transform.parent == null)).ToList())
                {
                    var found = start.transform.Find(parts[1]);
                    if (found != null && found.gameObject.activeInHierarchy) return found.gameObject;
                }
                return null;
            }
            return Live.FirstOrDefault(g => g.activeInHierarchy && g.name == name);
        }
        public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);
        /// <summary>
        /// A tag that is not defined just matches nothing and gives null in this stub, unlike
        /// Unity, which throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => Live.FirstOrDefault(g => g.activeInHierarchy && g.tag == tag);

        internal override void DestroyNow()
        {
            if (destroyed) return;
            var tree = transform.SelfAndDescendants().Reverse().Select(x => (x.gameObject, x.gameObject.activeInHierarchy)).ToList();
            transform.SetParentRaw(null);
            foreach (var (go, wasActive) in tree)
            {
                foreach (var c in go.components.ToList())
                    if (c is MonoBehaviour mb) mb.Teardown(wasActive);
                foreach (var c in go.components) c.destroyed = true;
                go.destroyed = true;
                Live.Remove(go);
            }
        }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
    public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }
}

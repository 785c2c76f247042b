// Stand-in for UnityEngine.Transform and RectTransform: the hierarchy (parent, sibling order,
// Find by "a/b" path) and local/world position, rotation and scale.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentRaw;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 lp = Vector3.zero, ls = Vector3.one;
        Quaternion lr = Quaternion.identity;

        public Transform parent { get => parentRaw; set => SetParent(value); }
        public int childCount => children.Count;
        public Transform root { get { var t = this; while (t.parentRaw != null) t = t.parentRaw; return t; } }
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
        /// <summary>
        /// A root gives 0 here, and SetSiblingIndex below returns early on a root. Unity instead
        /// reports and changes a root's order among the scene's root objects.
        /// </summary>
        public int GetSiblingIndex() => parentRaw != null ? parentRaw.children.IndexOf(this) : 0;
        public void SetSiblingIndex(int index)
        {
            if (parentRaw == null) return;
            var list = parentRaw.children;
            list.Remove(this);
            list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
        }
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        /// <summary>Finds a descendant by name, or by a "a/b" path of direct-child names.</summary>
        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                t = t.children.FirstOrDefault(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentRaw) return;
            var before = SelfAndDescendants().Select(x => (x.gameObject, x.gameObject.activeInHierarchy)).ToList();
            Vector3 wp = position, wsc = lossyScale;
            Quaternion wr = rotation;
            SetParentRaw(p);
            if (worldPositionStays) { position = wp; rotation = wr; localScale = Divide(wsc, p != null ? p.lossyScale : Vector3.one); }
            if (p != null && !p.gameObject.isAsset && !gameObject.registered) gameObject.Register(false);
            GameObject.ApplyActivation(before);
        }
        static Vector3 Divide(Vector3 a, Vector3 b) => new Vector3(b.x == 0 ? a.x : a.x / b.x, b.y == 0 ? a.y : a.y / b.y, b.z == 0 ? a.z : a.z / b.z);

        internal void SetParentRaw(Transform p)
        {
            parentRaw?.children.Remove(this);
            parentRaw = p;
            p?.children.Add(this);
        }

        internal void ReplaceTransform(Transform old)
        {
            parentRaw = old.parentRaw;
            if (parentRaw != null) parentRaw.children[parentRaw.children.IndexOf(old)] = this;
            foreach (var c in old.children) { children.Add(c); c.parentRaw = this; }
            old.children.Clear();
        }

        internal IEnumerable<Transform> SelfAndDescendants(Func<Transform, bool> include = null)
        {
            if (include != null && !include(this)) yield break;
            yield return this;
            foreach (var c in children.ToList())
                foreach (var d in c.SelfAndDescendants(include)) yield return d;
        }

        internal virtual void CopyLocalTo(Transform to)
        {
            to.lp = lp; to.lr = lr; to.ls = ls;
        }

        // Local and world space -----------------------------------------------------------
        public Vector3 localPosition { get => lp; set => lp = value; }
        public Quaternion localRotation { get => lr; set => lr = value; }
        public Vector3 localScale { get => ls; set => ls = value; }
        public Vector3 localEulerAngles { get => lr.eulerAngles; set => lr = Quaternion.Euler(value); }
        public Vector3 position
        {
            get => parentRaw == null ? lp : parentRaw.TransformPoint(lp);
            set => lp = parentRaw == null ? value : parentRaw.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => parentRaw == null ? lr : parentRaw.rotation * lr;
            set => lr = parentRaw == null ? value : Quaternion.Inverse(parentRaw.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        /// <summary>
        /// Scales multiply component by component here, ignoring rotation, and TransformPoint below
        /// uses this product. In Unity, a non-uniform parent scale over a rotated child skews the
        /// result, so lossyScale and transformed points can differ from Unity's in that case.
        /// </summary>
        public Vector3 lossyScale => parentRaw == null ? ls : Vector3.Scale(parentRaw.lossyScale, ls);
        public Vector3 right { get => rotation * Vector3.right; set => rotation = Quaternion.FromToRotation(Vector3.right, value); }
        public Vector3 up { get => rotation * Vector3.up; set => rotation = Quaternion.FromToRotation(Vector3.up, value); }
        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }

        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
        public Vector3 InverseTransformPoint(Vector3 p) => Divide(Quaternion.Inverse(rotation) * (p - position), lossyScale);
        public void Rotate(Vector3 euler) => Rotate(euler, Space.Self);
        public void Rotate(Vector3 euler, Space relativeTo)
        {
            var q = Quaternion.Euler(euler);
            if (relativeTo == Space.Self) lr = lr * q; else rotation = q * rotation;
        }
        public void Rotate(Vector3 axis, float angle, Space relativeTo)
        {
            var q = Quaternion.AngleAxis(angle, axis);
            if (relativeTo == Space.Self) lr = lr * q; else rotation = q * rotation;
        }
    }

    public enum Space { World, Self }

    public sealed class RectTransform : Transform
    {
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
        /// <summary>
        /// anchoredPosition is simply localPosition in this stub. In Unity it is measured from the
        /// anchor reference point, so the two agree only when that point sits at the parent's local
        /// origin.
        /// </summary>
        public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
        public Vector2 offsetMin { get => anchoredPosition - Vector2.Scale(sizeDelta, pivot); set { var d = value - offsetMin; sizeDelta -= d; anchoredPosition += Vector2.Scale(d, Vector2.one - pivot); } }
        public Vector2 offsetMax { get => anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot); set { var d = value - offsetMax; sizeDelta += d; anchoredPosition += Vector2.Scale(d, pivot); } }
        internal override void CopyLocalTo(Transform to)
        {
            base.CopyLocalTo(to);
            if (to is RectTransform r) { r.anchorMin = anchorMin; r.anchorMax = anchorMax; r.pivot = pivot; r.sizeDelta = sizeDelta; }
        }
    }
}

using UnityEngine;

namespace Nova
{
    /// <summary>
    /// Hierarchy lookups by name. Inactive objects are found too, since views look up children
    /// that start hidden.
    /// </summary>
    public static class Util
    {
        /// <summary>
        /// The first descendant of parent named after the path's first segment whose remaining
        /// "b/c" path exists below it; null when nothing matches.
        /// </summary>
        public static GameObject GetObjectExactMatch(GameObject parent, string name)
        {
            if (parent == null || string.IsNullOrEmpty(name))
            {
                return null;
            }

            string[] parts = name.Split(new[] { '/' }, 2);
            foreach (Transform child in parent.GetComponentsInChildren<Transform>(true))
            {
                if (child != parent.transform && child.name == parts[0])
                {
                    Transform found = parts.Length > 1 ? child.Find(parts[1]) : child;
                    if (found != null)
                    {
                        return found.gameObject;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// A direct child (or a "a/b" path of direct children) of parent; with includeInactive
        /// false an inactive one counts as missing.
        /// </summary>
        public static GameObject GetDirectChildObject(GameObject parent, string name, bool includeInactive)
        {
            if (parent == null)
            {
                return null;
            }

            Transform child = parent.transform.Find(name);
            if (child == null || (!includeInactive && !child.gameObject.activeInHierarchy))
            {
                return null;
            }

            return child.gameObject;
        }

        /// <summary>
        /// A root object of the loaded scenes with exactly this name, active or not.
        /// </summary>
        public static GameObject GetRootObjectExactMath(string name)
        {
            foreach (Transform t in Object.FindObjectsOfType<Transform>(true))
            {
                if (t.parent == null && t.name == name)
                {
                    return t.gameObject;
                }
            }

            return null;
        }

        /// <summary>
        /// Parents child under parent keeping its local position, rotation and scale.
        /// </summary>
        public static void SetParent(Transform child, Transform parent)
        {
            child.SetParent(parent, false);
        }
    }
}

// Stand-in for the PoolManager plug-in (PathologicalGames): SpawnPool pools for real. Spawn
// reuses a despawned instance of the prefab (reactivated) or instantiates a new one; Despawn
// deactivates an instance and keeps it for reuse. PoolManager.Pools finds pools by name.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PathologicalGames
{
    public static class PoolManager
    {
        /// <summary>Pools by name; a SpawnPool adds itself on Awake and leaves on OnDestroy.</summary>
        public static readonly Dictionary<string, SpawnPool> Pools = new Dictionary<string, SpawnPool>();
    }

    public class SpawnPool : MonoBehaviour
    {
        /// <summary>The name in PoolManager.Pools; empty means the game object's name.</summary>
        public string poolName = "";
        /// <summary>Prefabs Spawn(string) knows by name; a prefab spawned by reference joins them.</summary>
        public List<GameObject> prefabs = new List<GameObject>();

        readonly Dictionary<GameObject, List<Transform>> despawned = new Dictionary<GameObject, List<Transform>>(ReferenceEqualityComparer.Instance);
        readonly Dictionary<Transform, GameObject> spawned = new Dictionary<Transform, GameObject>(ReferenceEqualityComparer.Instance);
        readonly Dictionary<GameObject, int> made = new Dictionary<GameObject, int>(ReferenceEqualityComparer.Instance);

        void Awake()
        {
            if (string.IsNullOrEmpty(poolName)) poolName = gameObject.name;
            PoolManager.Pools[poolName] = this;
        }

        void OnDestroy()
        {
            if (PoolManager.Pools.TryGetValue(poolName, out var p) && ReferenceEquals(p, this)) PoolManager.Pools.Remove(poolName);
        }

        /// <summary>Placed as Instantiate(prefab) would place it, under the pool.</summary>
        public Transform Spawn(GameObject prefab) => Spawn(prefab, prefab.transform.position, prefab.transform.rotation);

        public Transform Spawn(GameObject prefab, Vector3 pos, Quaternion rot)
        {
            var inst = Reuse(prefab);
            if (inst == null) return Made(prefab, Instantiate(prefab, pos, rot, transform));
            inst.SetParent(transform, true);
            inst.position = pos;
            inst.rotation = rot;
            return Activate(inst);
        }

        /// <summary>Placed under parent with the prefab's local position and rotation, as Instantiate(prefab, parent) would.</summary>
        public Transform Spawn(GameObject prefab, Transform parent)
        {
            var inst = Reuse(prefab);
            if (inst == null) return Made(prefab, Instantiate(prefab, parent));
            inst.SetParent(parent, false);
            inst.localPosition = prefab.transform.localPosition;
            inst.localRotation = prefab.transform.localRotation;
            return Activate(inst);
        }

        /// <summary>Spawns a prefab known to the pool by name.</summary>
        public Transform Spawn(string prefabName)
        {
            var prefab = prefabs.FirstOrDefault(p => p != null && p.name == prefabName);
            if (prefab == null) throw new KeyNotFoundException("SpawnPool " + poolName + " has no prefab named '" + prefabName + "'");
            return Spawn(prefab);
        }

        public bool IsSpawned(Transform instance) => instance != null && spawned.ContainsKey(instance);

        public void Despawn(Transform instance)
        {
            if (instance == null) return;
            if (!spawned.TryGetValue(instance, out var prefab))
            {
                Debug.LogError("SpawnPool " + poolName + ": " + instance.name + " was not spawned by this pool.");
                return;
            }
            spawned.Remove(instance);
            instance.gameObject.SetActive(false);
            instance.SetParent(transform, true);
            despawned[prefab].Add(instance);
        }

        /// <summary>A despawned instance of the prefab, now counted as spawned; null when there is none.</summary>
        Transform Reuse(GameObject prefab)
        {
            if (prefab == null) throw new System.ArgumentNullException(nameof(prefab));
            if (!prefabs.Contains(prefab)) prefabs.Add(prefab);
            foreach (var t in spawned.Keys.Where(t => t == null).ToList()) spawned.Remove(t);
            if (!despawned.TryGetValue(prefab, out var free)) despawned[prefab] = free = new List<Transform>();
            free.RemoveAll(t => t == null);
            if (free.Count == 0) return null;
            var inst = free[free.Count - 1];
            free.RemoveAt(free.Count - 1);
            spawned[inst] = prefab;
            return inst;
        }

        Transform Made(GameObject prefab, GameObject instance)
        {
            made.TryGetValue(prefab, out var n);
            made[prefab] = ++n;
            instance.name = prefab.name + n.ToString("000");
            spawned[instance.transform] = prefab;
            return Activate(instance.transform);
        }

        static Transform Activate(Transform inst)
        {
            inst.gameObject.SetActive(true);
            return inst;
        }
    }
}

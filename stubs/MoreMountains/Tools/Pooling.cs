// Stand-in for MoreMountains Tools' object pooling: MMSimpleObjectPooler / MMMultipleObjectPooler keep
// inactive instances under a "waiting pool" root object and hand out an inactive one (creating more
// when allowed); MMPoolableObject.Destroy deactivates an instance back into its pool.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MoreMountains.Tools
{
    public abstract class MMObjectPooler : MonoBehaviour
    {
        protected GameObject _waitingPool;

        protected virtual void Awake() => FillObjectPool();

        /// <summary>An inactive pooled instance (the caller activates it), or null when none is free.</summary>
        public abstract GameObject GetPooledGameObject();

        public virtual void FillObjectPool() { }

        /// <summary>
        /// Here the waiting pool is always a new root object of its own; the MoreMountains Tools
        /// pooler can also share one waiting pool between poolers (MutualizeWaitingPools) or nest
        /// it under the pooler (NestWaitingPool).
        /// </summary>
        protected virtual void CreateWaitingPool()
        {
            if (_waitingPool != null) return;
            _waitingPool = new GameObject("[" + GetType().Name + "] " + name);
        }

        protected virtual GameObject AddToPool(GameObject prefab, List<GameObject> pool)
        {
            CreateWaitingPool();
            var instance = Instantiate(prefab);
            instance.SetActive(false);
            instance.transform.SetParent(_waitingPool.transform);
            instance.name = prefab.name + "-" + pool.Count;
            pool.Add(instance);
            return instance;
        }

        protected static GameObject FirstInactive(List<GameObject> pool)
        {
            pool.RemoveAll(go => go == null);
            foreach (var go in pool)
                if (!go.activeInHierarchy) return go;
            return null;
        }
    }

    public class MMSimpleObjectPooler : MMObjectPooler
    {
        public GameObject GameObjectToPool;
        public int PoolSize = 20;
        public bool PoolCanExpand = true;
        protected List<GameObject> _pooledGameObjects;

        public override void FillObjectPool()
        {
            if (GameObjectToPool == null || _pooledGameObjects != null) return;
            _pooledGameObjects = new List<GameObject>();
            for (int i = 0; i < PoolSize; i++) AddToPool(GameObjectToPool, _pooledGameObjects);
        }

        public override GameObject GetPooledGameObject()
        {
            FillObjectPool();
            if (_pooledGameObjects == null) return null;
            var free = FirstInactive(_pooledGameObjects);
            if (free != null) return free;
            return PoolCanExpand ? AddToPool(GameObjectToPool, _pooledGameObjects) : null;
        }
    }

    [Serializable]
    public class MMMultipleObjectPoolerObject
    {
        public GameObject GameObjectToPool;
        public int PoolSize = 10;
        public bool PoolCanExpand = true;
        public bool Enabled = true;
    }

    /// <summary>
    /// This stub offers only two pooling orders; the MoreMountains Tools enum also has
    /// OriginalOrderSequential and RandomPoolSizeBased.
    /// </summary>
    public enum MMPoolingMethods { OriginalOrder, RandomBetweenObjects }

    /// <summary>Pools several prefabs; each request takes the next enabled entry in list order
    /// (OriginalOrder, cycling) or a random enabled entry.</summary>
    public class MMMultipleObjectPooler : MMObjectPooler
    {
        public List<MMMultipleObjectPoolerObject> Pool = new List<MMMultipleObjectPoolerObject>();
        public MMPoolingMethods PoolingMethod = MMPoolingMethods.OriginalOrder;
        protected List<List<GameObject>> _pools;
        protected int _nextIndex;

        public override void FillObjectPool()
        {
            if (_pools != null || Pool == null || Pool.Count == 0) return;
            _pools = new List<List<GameObject>>();
            foreach (var entry in Pool)
            {
                var list = new List<GameObject>();
                _pools.Add(list);
                if (entry != null && entry.GameObjectToPool != null)
                    for (int i = 0; i < entry.PoolSize; i++) AddToPool(entry.GameObjectToPool, list);
            }
        }

        public override GameObject GetPooledGameObject()
        {
            FillObjectPool();
            if (_pools == null) return null;
            while (_pools.Count < Pool.Count) _pools.Add(new List<GameObject>());
            var enabled = new List<int>();
            for (int i = 0; i < Pool.Count; i++)
                if (Pool[i] != null && Pool[i].Enabled && Pool[i].GameObjectToPool != null) enabled.Add(i);
            if (enabled.Count == 0) return null;

            int index;
            if (PoolingMethod == MMPoolingMethods.RandomBetweenObjects) index = enabled[UnityEngine.Random.Range(0, enabled.Count)];
            else { index = enabled[_nextIndex % enabled.Count]; _nextIndex = (_nextIndex + 1) % enabled.Count; }

            var free = FirstInactive(_pools[index]);
            if (free != null) return free;
            return Pool[index].PoolCanExpand ? AddToPool(Pool[index].GameObjectToPool, _pools[index]) : null;
        }
    }

    public class MMPoolableObject : MonoBehaviour
    {
        /// <summary>Seconds an activated instance lives before going back to the pool; 0 = until Destroy.</summary>
        public float LifeTime = 0f;

        /// <summary>Sends the instance back to its pool by deactivating it.</summary>
        public virtual void Destroy()
        {
            gameObject.SetActive(false);
        }

        protected virtual void Update() { }

        protected virtual void OnEnable()
        {
            if (LifeTime > 0f) Invoke("Destroy", LifeTime);
        }

        protected virtual void OnDisable()
        {
            CancelInvoke();
        }
    }
}

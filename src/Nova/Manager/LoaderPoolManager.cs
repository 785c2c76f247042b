/*
 * Pools inactive Transforms under string keys and remembers the loader id each one came with, so
 * Pop can hand that id back and Clear can release it through BundleLoadManager. Push parks an
 * instance under a holder object for its EntityType: UI instances go under a "CanvasPool" object
 * beside the UI canvas root, and all others go under a "PoolManager" root. Pop returns the most
 * recently pushed instance that is still alive. GetSceneRootType separately hands out per-type
 * container objects under the "EnityContainer" root. Root objects are found or created in the
 * constructor and are rebuilt whenever they are found null.
 */
using System.Collections.Generic;
using Nova.Resource;
using UnityEngine;

namespace Nova.Manager
{
    public class LoaderPoolManager : Singleton<LoaderPoolManager>
    {
        private GameObject _root;
        private GameObject _entityRoot;

        /// <summary>
        /// Container objects for each EntityType, filled lazily by GetSceneRootType; an entry whose
        /// object was destroyed is replaced on the next request.
        /// </summary>
        public Dictionary<EntityType, GameObject> entitySceneRootMapping =
            new Dictionary<EntityType, GameObject>();
        
        // 内存池SceneRoot映射
        private Dictionary<EntityType, Transform> _PoolTypeRootMap = new Dictionary<EntityType, Transform>();
        //内存池
        private Dictionary<string, List<Transform>> _pool = new Dictionary<string, List<Transform>>();
        //Load引用
        private Dictionary<GameObject, int> _loadIdMap = new Dictionary<GameObject, int>();

        /// <summary>
        /// Reuses scene root objects with exactly these names when they exist; otherwise it creates
        /// them and moves them to the top of the hierarchy.
        /// </summary>
        public LoaderPoolManager()
        {
            _root = Util.GetRootObjectExactMath("PoolManager");
            _entityRoot = Util.GetRootObjectExactMath("EnityContainer");
            if (_root == null)
            {
                _root = new GameObject();
                _root.name = "PoolManager";
                _root.transform.SetAsFirstSibling();
            }

            if (_entityRoot == null)
            {
                _entityRoot = new GameObject();
                _entityRoot.name = "EnityContainer";
                _entityRoot.transform.SetAsFirstSibling();
            }
        }

        /// <summary>
        /// Releases the loader of each live instance pooled under name, then empties that list; an
        /// unknown name does nothing.
        /// </summary>
        public void Clear(string name)
        {
            if (_pool.ContainsKey(name))
            {
                List<Transform> list = _pool[name];
                for (int i = 0; i < list.Count; i++)
                {
                    // Unity's bool conversion is false for destroyed objects, whose GameObject
                    // could not be looked up in _loadIdMap.
                    if (!list[i]) continue;
                    BundleLoadManager.Get().ReleaseLoader(_loadIdMap[list[i].gameObject]);
                }

                _pool[name].Clear();
            }
        }

        /// <summary>
        /// 清除缓存对象
        /// </summary>
        public void Clear()
        {
            // Releases loaders for all live pooled instances, then drops every list, id mapping
            // and holder reference; with _root null, the next Push or GetPoolTypeParent builds a
            // new root object.
            foreach (var list in _pool.Values)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    if (list[i])
                    {
                        BundleLoadManager.Get().ReleaseLoader(_loadIdMap[list[i].gameObject]);
                    }
                }
            }
            _loadIdMap.Clear();
            _pool.Clear();
            _PoolTypeRootMap.Clear();
            _root = null;
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException if the same GameObject is pushed again before it
        /// has been popped.
        /// </summary>
        public void Push(string name, Transform transform, int loaderId, EntityType poolType)
        {
            if (!_pool.ContainsKey(name))
            {
                _pool.Add(name, new List<Transform>());
            }

            _pool[name].Add(transform);
            _loadIdMap.Add(transform.gameObject, loaderId); //load引用计数
            //放回队列后，防止归位孩子对象
            if (_root == null)
            {
                _root = new GameObject();
                _root.name = "PoolManager";
                _root.transform.SetAsFirstSibling();
            }
            // SetParent with worldPositionStays recomputes the local rotation against the new
            // parent, so the previous local angles are saved and reapplied; for example, local
            // (0,90,0) stays (0,90,0).
            Vector3 eulerInGrid = transform.localEulerAngles;
            transform.SetParent(GetPoolTypeParent(poolType), true);
            transform.localEulerAngles = eulerInGrid;
            transform.gameObject.name = name;
            transform.gameObject.SetActive(false);
        }

        /// <summary>
        /// Works last in, first out. Destroyed entries are removed and skipped, so a list [A,
        /// destroyed B] drops B and returns A with A's id, which leaves the list empty. When no
        /// live instance remains, it returns null and loaderId stays -1.
        /// </summary>
        public Transform Pop(string name, ref int loaderId)
        {
            loaderId = -1;
            if (!_pool.ContainsKey(name))
            {
                _pool.Add(name, new List<Transform>());
            }

            while (_pool[name].Count > 0)
            {
                int index = _pool[name].Count - 1;
                Transform tmp = _pool[name][index];
                _pool[name].RemoveAt(index);
                if (!tmp) continue;
                loaderId = _loadIdMap[tmp.gameObject];
                // Removing the mapping lets the same object be pushed again without Add throwing.
                _loadIdMap.Remove(tmp.gameObject);
                return tmp;
            }

            return default;
        }

        /// <summary>
        /// Returns the cached holder while it is alive. Otherwise a new holder is made and cached:
        /// a UI holder reuses a scene object named "CanvasPool" if one exists, and other types get
        /// a new object named after the enum value under _root.
        /// </summary>
        public Transform GetPoolTypeParent(EntityType poolType)
        {
            if (_PoolTypeRootMap.ContainsKey(poolType) && _PoolTypeRootMap[poolType])
            {
                return _PoolTypeRootMap[poolType];
            }

            GameObject _PoolTypeRoot;
            if (poolType == EntityType.UI)
            {
                _PoolTypeRoot = GameObject.Find("CanvasPool");
                if (!_PoolTypeRoot)
                {
                    _PoolTypeRoot = new GameObject();
                }
            }
            else
            {
                _PoolTypeRoot = new GameObject();
            }

            _PoolTypeRoot.name = poolType.ToString();
            if (poolType == EntityType.UI)
            {
                _PoolTypeRoot.name = "CanvasPool";
                // Assigning parent keeps the world transform, so the scale is reset to one
                // afterwards.
                _PoolTypeRoot.transform.parent = UIManager.Get().CanvasRoot.parent;
                _PoolTypeRoot.transform.localScale = Vector3.one;
            }
            else
            {
                if (_root == null)
                {
                    _root = new GameObject();
                    _root.name = "PoolManager";
                    _root.transform.SetAsFirstSibling();
                }

                _PoolTypeRoot.name = poolType.ToString();
                _PoolTypeRoot.transform.parent = _root.transform;
            }

            _PoolTypeRootMap[poolType] = _PoolTypeRoot.transform;
            return _PoolTypeRoot.transform;
        }

        /// <summary>
        /// Creates a container named after the type under _entityRoot when the type has none or its
        /// container was destroyed, and overwrites the stale entry.
        /// </summary>
        public GameObject GetSceneRootType(EntityType type)
        {
            if (!entitySceneRootMapping.ContainsKey(type) 
                || entitySceneRootMapping[type] == null)
            {
                if (_entityRoot == null)
                {
                    _entityRoot = new GameObject();
                    _entityRoot.name = "EnityContainer";
                    _entityRoot.transform.SetAsFirstSibling();
                }
                
                GameObject newGo = new GameObject();
                newGo.name = type.ToString();
                Util.SetParent(newGo.transform, _entityRoot.transform);
                
                if (entitySceneRootMapping.ContainsKey(type))
                {
                    entitySceneRootMapping[type] = newGo;
                }
                else
                {
                    entitySceneRootMapping.Add(type, newGo);
                }
            }

            return entitySceneRootMapping[type];
        }
    }
}

// Stand-in for the MoreMountains Tools singletons: MMSingleton<T> finds the scene's instance or
// creates one; MMPersistentSingleton<T> also survives scene loads and a second copy destroys itself.
using UnityEngine;

namespace MoreMountains.Tools
{
    public class MMSingleton<T> : MonoBehaviour where T : Component
    {
        protected static T _instance;

        /// <summary>The scene's instance; found with FindObjectOfType, or created on a new GameObject.</summary>
        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<T>();
                    if (_instance == null)
                    {
                        var go = new GameObject(typeof(T).Name);
                        _instance = go.AddComponent<T>();
                    }
                }
                return _instance;
            }
        }

        protected virtual void Awake()
        {
            _instance = this as T;
        }
    }

    public class MMPersistentSingleton<T> : MMSingleton<T> where T : Component
    {
        /// <summary>The first instance is kept across scene loads; any later one destroys itself.</summary>
        protected override void Awake()
        {
            if (_instance == null || _instance == this)
            {
                _instance = this as T;
                DontDestroyOnLoad(transform.root.gameObject);
            }
            else
            {
                Destroy(gameObject);
            }
        }
    }
}

// Stand-in for the VariaBULLET2D plug-in (ND_VariaBULLET): the shot bank that keeps spent shots
// for reuse, the active-shot counter, the pooling interfaces the game implements, the shot and
// pattern components (nothing is fired or moved) and the rotation helper.
using System.Collections.Generic;
using UnityEngine;

namespace ND_VariaBULLET
{
    /// <summary>Something that hands shots out and takes them back.</summary>
    public interface IPooler { }

    /// <summary>A shot (or its helper) that can be returned to its pooler.</summary>
    public interface IRePoolable
    {
        void RePool(IPooler poolingScript);
    }

    /// <summary>Keeps spent shots, inactive, up to PoolMaxSize.</summary>
    public class GlobalShotBank : MonoBehaviour
    {
        static GlobalShotBank instance;
        public static GlobalShotBank Instance => instance != null ? instance : (instance = FindObjectOfType<GlobalShotBank>());

        public int PoolMaxSize = 500;
        readonly List<GameObject> pool = new List<GameObject>();

        public int PoolCount
        {
            get { pool.RemoveAll(g => g == null); return pool.Count; }
        }

        void Awake() => instance = this;

        public void AddToPool(GameObject shot, Transform parent)
        {
            shot.SetActive(false);
            shot.transform.SetParent(parent, true);
            if (!pool.Contains(shot)) pool.Add(shot);
        }
    }

    /// <summary>Counts the shots in flight.</summary>
    public class GlobalShotManager : MonoBehaviour
    {
        static GlobalShotManager instance;
        public static GlobalShotManager Instance => instance != null ? instance : (instance = FindObjectOfType<GlobalShotManager>());

        public int ActiveBullets;

        void Awake() => instance = this;
    }

    /// <summary>A fired shot. The stand-in moves nothing.</summary>
    public class ShotBase : MonoBehaviour
    {
        /// <summary>Stops the shot's movement; the stand-in's shots do not move.</summary>
        public void Stop() { }

        /// <summary>Back into the shot bank while it has room, else destroyed; one shot fewer in flight.</summary>
        public void RePoolOrDestroy()
        {
            var bank = GlobalShotBank.Instance;
            if (bank != null && bank.PoolCount < bank.PoolMaxSize) bank.AddToPool(gameObject, bank.transform);
            else Destroy(gameObject);
            var manager = GlobalShotManager.Instance;
            if (manager != null) manager.ActiveBullets--;
        }
    }

    /// <summary>A firing pattern on a weapon's launcher. The stand-in fires nothing.</summary>
    public class BasePattern : MonoBehaviour { }

    public static class CalcObject
    {
        /// <summary>Turns current a step (speed x deltaTime) towards facing direction in the XY plane.</summary>
        public static Quaternion VectorToRotationSlerp(Quaternion current, Vector3 direction, float speed)
        {
            if (direction.x == 0 && direction.y == 0) return current;
            var target = Quaternion.Euler(0, 0, Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg);
            return Quaternion.Slerp(current, target, speed * Time.deltaTime);
        }
    }
}

/*
 * Returns a finished bullet object to the shared shot bank while the pool is below its maximum
 * size, and otherwise destroys it. Either way, the global active-bullet count drops by one.
 */
using ND_VariaBULLET;
using UnityEngine;

public class IPool : MonoBehaviour, IRePoolable
{
    protected virtual void RePool(GameObject go)
    {
        if (GlobalShotBank.Instance.PoolCount < GlobalShotBank.Instance.PoolMaxSize)
        {
            GlobalShotBank.Instance.AddToPool(go, GlobalShotBank.Instance.transform);
            GlobalShotManager.Instance.ActiveBullets--;
        }
        else
        {
            Kill(go);
        }
    }
    protected virtual void Kill(GameObject go)
    {
        Destroy(go);
        GlobalShotManager.Instance.ActiveBullets--;
    }

    public void RePool(IPooler poolingScript)
    {
    }
}

// Stand-in for the TopDownEngine level objects CheckPoint and AutoRespawn.
using UnityEngine;

namespace MoreMountains.TopDownEngine
{
    /// <summary>A spawn point: SpawnPlayer puts the player on it.</summary>
    public class CheckPoint : MonoBehaviour
    {
        public virtual void SpawnPlayer(Character player)
        {
            if (player == null) return;
            if (player.Controller != null) player.Controller.Reset();
            player.transform.position = transform.position;
        }
    }

    /// <summary>Takes over Health's destruction: Kill deactivates the object (so it can be respawned).</summary>
    public class AutoRespawn : MonoBehaviour
    {
        public virtual void Kill() => gameObject.SetActive(false);
    }
}

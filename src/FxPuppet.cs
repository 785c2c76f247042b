/*
 * Plays the puppet's Health death feedback at its current position when the effect is hidden
 * immediately.
 */
using MoreMountains.TopDownEngine;
using UnityEngine;

public class FxPuppet : FxBase
{
    public int Damage;
    public GameObject EndingFx;
    private Health Health;


    /// <summary>
    /// Caches Health so OnHideImmediate can reach its death feedback.
    /// </summary>
    public override void Awake()
    {
        Health = GetComponent<Health>();
    }


    public override void OnHideImmediate(bool isDespawnToPool = true)
    {
        Health.DeathMMFeedbacks.PlayFeedbacks(transform.position);
        base.OnHideImmediate();
    }
}

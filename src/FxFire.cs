/*
 * Leaves a burning area that damages each "Enemy" collider once on entry and then every
 * damageCDTime while it stays. Both duration and damage scale with bonus values passed in at
 * spawn. The collider is enabled on spawn and disabled before hiding. The per-collider timestamp
 * and Health maps are emptied on both spawn and hide.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 火焰效果
/// </summary>
public class FxFire : FxBase
{
    /// <summary>
    /// 最小伤害
    /// </summary>
    public int minDamage = 2;

    /// <summary>
    /// 最大伤害
    /// </summary>
    public int maxDamage = 2;

    /// <summary>
    /// 碰撞Collider
    /// </summary>
    Collider2D curCollider;

    /// <summary>
    /// 伤害CD
    /// </summary>
    public float damageCDTime = 0.5f;

    /// <summary>
    /// 伤害记录表
    /// </summary>
    private Map<Collider2D, float> enemyList = new Map<Collider2D, float>();

    /// <summary>
    /// 伤害记录表
    /// </summary>
    private Map<Collider2D, MoreMountains.TopDownEngine.Health> enemyAIList = new Map<Collider2D, MoreMountains.TopDownEngine.Health>();

    /// <summary>
    /// 火焰子弹的Owner
    /// </summary>
    MoreMountains.TopDownEngine.Character owner;

    /// <summary>
    /// 火圈伤害
    /// </summary>
    float GrenadeGunFireDamage;

    public override void Awake()
    {
        base.Awake();
        curCollider = GetComponent<Collider2D>();
    }

    public override void OnSpawn(params object[] param)
    {
        // Duration is stretched by param[3]: lifeTime 3 with 0.5 becomes 4.5.
        lifeTimer = lifeTime * (1 + (float)param[3]);
        transform.position = (Vector3)param[0];
        transform.AddChild_ClearNothing(Singleton<FxManager>.Get().fxRoot);
        // Unlike the other effects, the owner arrives as a GameObject and is resolved to its
        // Character here.
        owner = ((GameObject)param[1]).GetComponent<MoreMountains.TopDownEngine.Character>();
        GrenadeGunFireDamage = (float)param[2];
        base.OnSpawn();

        curCollider.enabled = true;

        enemyList.Clear();
        enemyAIList.Clear();
    }

    private void OnTriggerStay2D(Collider2D collision)
    {
        if (collision.CompareTag("Enemy"))
        {
            if (enemyList.ContainsKey(collision))
            {
                //如果已经在伤害列表里面，检查时间
                if (Time.time - enemyList[collision] >= damageCDTime)
                {
                    // The timestamp moves forward even when a dead owner skips the damage.
                    enemyList[collision] = Time.time;
                    if (owner.ConditionState.CurrentState != MoreMountains.TopDownEngine.CharacterStates.CharacterConditions.Dead)
                    {
                        //造成伤害
                        enemyAIList[collision].Damage(Mathf.RoundToInt(Random.Range(minDamage, maxDamage + 1) * (1f + GrenadeGunFireDamage)), owner.gameObject, 0.1f, 0f, false, false, false, false);
                    }
                }
            }
            else
            {
                // First contact damages immediately and caches the Health for the cooldown path.
                enemyList.Add(collision, Time.time);
                //造成伤害
                MoreMountains.TopDownEngine.Health health = collision.GetComponent<MoreMountains.TopDownEngine.Health>();
                health.Damage(Mathf.RoundToInt(Random.Range(minDamage, maxDamage + 1) * (1f + GrenadeGunFireDamage)), owner.gameObject, 0.1f, 0f, false, false, false, false);
                enemyAIList.Add(collision, health);
            }
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag("Enemy"))
        {
            if (enemyList.ContainsKey(collision))
            {
                // Removing the entry means an enemy that comes back is hit again immediately.
                enemyList.Remove(collision);
                enemyAIList.Remove(collision);
            }
        }
    }


    public override void OnHide(bool isDespawnToPool = true)
    {
        // Disabling before the base hide stops trigger callbacks from re-registering enemies.
        curCollider.enabled = false;
        base.OnHide(isDespawnToPool);
        enemyList.Clear();
        enemyAIList.Clear();
    }
}

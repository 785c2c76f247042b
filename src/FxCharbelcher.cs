/*
 * Applies an area effect that follows a transform passed in at spawn and damages "Player"
 * colliders inside its polygon collider. The hit is a fixed 2, dealt at most once every
 * damageCDTime. The collider is switched on when spawned and off before hiding.
 */
using UnityEngine;
using MoreMountains.Feedbacks;
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;

/// <summary>
/// 技能：枭洄 Fx
/// </summary>
public class FxCharbelcher : FxBase
{
    /// <summary>
    /// 技能碰撞检测Collider
    /// </summary>
    PolygonCollider2D curCollider;

    /// <summary>
    /// 角色
    /// </summary>
    Character owner;

    /// <summary>
    /// 根节点
    /// </summary>
    Transform root;

    /// <summary>
    /// 伤害CD
    /// </summary>
    public float damageCDTime = 0.5f;

    /// <summary>
    /// Filled on the first hit and reused after that, not looked up per collision.
    /// </summary>
    private Health health;
    /// <summary>
    /// One shared timestamp for every player inside, unlike the per-collider maps in other effects.
    /// </summary>
    private float damageCDTimer;

    public override void Awake()
    {
        base.Awake();
        curCollider = GetComponent<PolygonCollider2D>();
    }

    public override void OnSpawn(params object[] param)
    {
        lifeTimer = lifeTime;
        isDestroyed = false;
        owner = (Character)param[0];
        // param[0] is the damaging Character, and param[1] is the transform to follow, which may
        // differ from the owner.
        root = (Transform)param[1];
        transform.AddChild_ClearNothing(Singleton<FxManager>.Get().fxRoot);
        OnSpawn();
        damageCDTimer = Time.time;
        curCollider.enabled = true;

    }

    protected override void OnUpdate()
    {
        base.OnUpdate();

        // Once the effect is marked destroyed, it stops following root.
        if (isDestroyed)
        {
            return;
        }

        transform.position = root.position;

    }

    private void OnTriggerStay2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            if (Time.time - damageCDTimer >= damageCDTime)
            {
                damageCDTimer = Time.time;
                if (owner.ConditionState.CurrentState != CharacterStates.CharacterConditions.Dead)
                {
                    if (health == null)
                    {
                        health = collision.GetComponent<Health>();
                    }
                    health.Damage(2, owner.gameObject, 0.1f, 0f, false, false, false);
                }
            }
        }
    }

    public override void OnHide(bool isDespawnToPool = true)
    {
        // Disabling first stops further trigger callbacks during the hide.
        curCollider.enabled = false;
        base.OnHide(isDespawnToPool);
    }
}

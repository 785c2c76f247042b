/*
 * Sets up and moves a pooled projectile effect. OnSpawn reads a fixed parameter array (position,
 * rotation, scale, damage, critical rate, owning Character) to place the object and fill its
 * DamageOnTouch. OnUpdate then pushes it along its right axis. OnHide plays impact and death
 * feedback and may spawn an extra explosion before handing control back to FxBase.
 */
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using UnityEngine;

public class FxProjectile : FxBase
{
    /// <summary>
    /// Copied from localScale.x on spawn. A value of -1 reverses the travel direction, so a
    /// mirrored projectile flies the other way without changing its rotation.
    /// </summary>
    [MMReadOnly] public float flip = 1;
    private DamageOnTouch damageOnTouch;
    private DamageOnTouch childDamageOnTouch;
    private Health health;
    public bool childExplosion = false;
    public bool needSelfDestruction;
    public bool needExtraExplosion = false;
    [MMCondition("needExtraExplosion", true)] public GameObject explosion;
    public bool bounce = false;
    public bool lockSelf = false;
    public float speed;
    [MMReadOnly] public Vector3 direction;


    public override void Awake()
    {
        damageOnTouch = gameObject.GetComponent<DamageOnTouch>();

        if (childExplosion)
        {
            // Only looked up when childExplosion is set. The child must be named BulletImpact and
            // carry a DamageOnTouch.
            childDamageOnTouch = transform.Find("BulletImpact").GetComponent<DamageOnTouch>();
        }

        health = GetComponent<Health>();
    }

    public override void OnSpawn(params object[] param)
    {
        lifeTimer = lifeTime;
        MyTools.AddChild_ClearNothing(transform, Singleton<FxManager>.Get().fxRoot);

        // With lockSelf the effect snaps to the owner and keeps its current rotation, scale and
        // flip. OnUpdate also never moves it.
        if (!lockSelf)
        {
            transform.position = (Vector3) param[0];
            transform.eulerAngles = (Vector3) param[1];
            transform.localScale = (Vector3) param[2];

            flip = transform.localScale.x;
        }
        else
        {
            transform.position = ((Character) param[5]).transform.position;
        }

        // The unboxing casts are exact: index 3 must hold a boxed int and index 4 a boxed float,
        // or the cast throws.
        damageOnTouch.DamageCaused = (int) param[3];
        damageOnTouch.CriticalRate = (float) param[4];
        damageOnTouch.Owner = ((Character) param[5]).gameObject;
        damageOnTouch.OwnerScript = (Character) param[5];

        if (childExplosion)
        {
            childDamageOnTouch.Owner = ((Character) param[5]).gameObject;
            childDamageOnTouch.OwnerScript = (Character) param[5];
        }

        damageOnTouch.Bounce = bounce;
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();

        // An invulnerable Health freezes the projectile in place.
        if (!health.Invulnerable && !lockSelf)
        {
            direction = transform.right * flip;

            // Example: speed 10 and flip -1 move the object 10 units per second toward
            // -transform.right. A scale x of 2 would double the speed, because flip keeps the
            // magnitude.
            transform.position += transform.right * flip * speed * Time.deltaTime;
        }
    }


    public override void OnHide(bool isDespawnToPool = true)
    {
        // Impact feedback and the extra explosion only happen for self-destructing projectiles.
        // The explosion takes over the owner from damageOnTouch.
        if (needSelfDestruction)
        {
            if (damageOnTouch.HitNonDamageableFeedback)
            {
                damageOnTouch.HitNonDamageableFeedback.PlayFeedbacks();
            }



            if (needExtraExplosion && explosion)
            {
                Singleton<FxManager>.Get().SpawnFx(explosion, transform.position, damageOnTouch.Owner, 0f, 0.0f);
            }
        }

        // Death feedback plays on every hide, whether or not the projectile self-destructed.
        if (health.DeathMMFeedbacks)
        {
            health.DeathMMFeedbacks.PlayFeedbacks();
        }



        base.OnHide(isDespawnToPool);
    }
}

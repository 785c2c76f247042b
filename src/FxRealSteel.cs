/*
 * Keeps an effect pinned to its owning Character. It answers each enemy bullet that enters its
 * trigger by spawning BulletFx aimed back at the bullet's owner.
 */
using MoreMountains.TopDownEngine;
using UnityEngine;

public class FxRealSteel : FxBase
{
    public GameObject BulletFx;
    public int MinDamage;
    public int MaxDamage;
    private Character owner;
    private Transform root;


    /// <summary>
    /// param[0] must be the owning Character. Its transform becomes the anchor that OnUpdate
    /// follows.
    /// </summary>
    public override void OnSpawn(params object[] param)
    {
        lifeTimer = lifeTime;

        owner = (Character) param[0];
        root = owner.transform;
        transform.position = root.position;
        MyTools.AddChild_ClearNothing(transform, Singleton<FxManager>.Get().fxRoot);

        OnSpawn();
    }


    protected override void OnUpdate()
    {
        base.OnUpdate();
        // Stops following once the owner's transform is destroyed.
        if (root)
        {
            transform.position = root.position;
        }
    }


    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("EnemyBullet"))
        {
            var damageOnTouch = collision.GetComponent<DamageOnTouch>();

            if (damageOnTouch && damageOnTouch.Owner)
            {
                var diff = damageOnTouch.Owner.transform.position - transform.position;
                // Gives the z rotation, in degrees, that points transform.right at the shooter.
                // Example: shooter directly to the right (dx 1, dy 0) gives -90 + 90 = 0. Shooter
                // straight above gives 0 + 90 = 90.
                var angle = -Mathf.Atan2(diff.x, diff.y) * 180.0f / Mathf.PI + 90.0f;
                // MaxDamage + 1 makes MaxDamage reachable, because the int overload of
                // Random.Range excludes its upper bound. The arguments follow the position,
                // rotation, scale, damage, critical rate, owner order that FxProjectile.OnSpawn
                // reads.
                Singleton<FxManager>.Get()
                    .SpawnFx(BulletFx, transform.position, Vector3.forward * angle, Vector3.one,
                        Random.Range(MinDamage, MaxDamage + 1), 0f, owner);
            }
        }
    }
}

/*
 * Places a destructible crystal wall with its own Health, set to ignore melee attacks and to take
 * uniform damage. When the wall's Health dies, the wall fires BulletCount bullets at random
 * angles. When the wall is hidden immediately, it spawns EndingFx and detaches its death handler.
 */
using System;
using MoreMountains.TopDownEngine;
using UnityEngine;

public class FxCrystalWall : FxBase
{
    public int BulletCount;
    public GameObject BulletFx;
    public GameObject EndingFx;

    private Health Health;
    private Character Owner;
    private GameObject Bricks;
    private GameObject Explosions;

    public override void Awake()
    {
        Health = GetComponent<Health>();
        // Set once in Awake, so the flags hold for every reuse from the pool.
        Health.IngoreMeleeAttack = true;
        Health.UniformDamage = true;
        Bricks = transform.Find("Bricks").gameObject;
        Explosions = transform.Find("Explosions").gameObject;
    }

    public override void OnSpawn(params object[] param)
    {
        lifeTimer = lifeTime;
        transform.position = (Vector3)param[0];
        transform.eulerAngles = (Vector3)param[1];
        Owner = (Character)param[2];
        // Subscribed on each spawn and removed in OnHideImmediate, so a pooled wall does not pile
        // up handlers.
        Health.OnDeath += OnDeath;
        MyTools.AddChild_ClearNothing(transform, Singleton<FxManager>.Get().fxRoot);
        Bricks.SetActive(true);
        Explosions.SetActive(false);
    }

    public override void OnHideImmediate(bool isDespawnToPool = true)
    {
        //销毁成功
        Singleton<FxManager>.Get().SpawnFx(EndingFx, transform.position);
        // Without this unsubscribe, the next spawn would add a second OnDeath call.
        Health.OnDeath -= OnDeath;
        base.OnHideImmediate(true);
    }


    /// <summary>
    /// 死亡回调
    /// </summary>
    public void OnDeath()
    {
        //射出子弹
        for (int i = 0; i < BulletCount; i++)
        {
            // The arguments follow FxBounce's param order: position, euler, scale, damage 100,
            // crit 0, owner. Random.Range with int bounds gives whole-degree z angles from 0 to
            // 359.
            Singleton<FxManager>.Get().SpawnFx(BulletFx, transform.position, Vector3.forward * UnityEngine.Random.Range(0, 360), Vector3.one, 100, 0f, Owner);
        }
    }
}

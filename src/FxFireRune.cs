/*
 * Drops a rune that waits until any living enemy from EnemyManager comes within Distance, then
 * homes in on it at Speed. The rune ends with a single explosion of random damage. That happens on
 * reaching its target, when the target dies, or when an "Enemy" touches it. The isExploded flag
 * keeps each spawn to one explosion.
 */
using MoreMountains.Tools;
using UnityEngine;

public class FxFireRune : FxBase
{
    public float Distance = 5f;
    public float Speed = 10f;
    public GameObject Explosion;
    public int MinDamage;
    public int MaxDamage;

    private MoreMountains.TopDownEngine.Character owner;
    protected Vector3 dir;
    protected Transform _target;
    protected MoreMountains.TopDownEngine.Character _targetScript;
    protected bool isExploded;

    public override void OnSpawn(params object[] param)
    {
        lifeTimer = lifeTime;
        transform.position = (Vector3)param[0];
        transform.AddChild_ClearNothing(Singleton<FxManager>.Get().fxRoot);
        owner = (MoreMountains.TopDownEngine.Character)param[1];
        // Reset on spawn so a pooled rune can explode again.
        isExploded = false;
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();
        CheckTarget();
        Absorb();
    }

    private void Absorb()
    {
        if (_target)
        {
            // Normalizing keeps the speed at Speed units per second whatever the distance.
            dir = (_target.position - transform.position).normalized;//计算目标方向
            transform.position += dir * Time.deltaTime * Speed; //移动物体
            // Arriving within 0.5 units counts as a hit and triggers the hide-and-explode path.
            if (Vector3.Distance(transform.position, _target.position) <= 0.5f)
            {
                OnHideImmediate();
            }
        }
        // If the target dies in flight, the rune still detonates where it is.
        if (_targetScript && _targetScript.ConditionState.CurrentState == MoreMountains.TopDownEngine.CharacterStates.CharacterConditions.Dead)
        {
            OnHideImmediate();
        }
    }

    private void CheckTarget()
    {
        if (_target)
        {
            return;
        }
        // Picks the first living enemy in list order that is within Distance, not the nearest one.
        // Once a target is set, the search is skipped.
        for (int i = 0; i < Singleton<MoreMountains.Tools.EnemyManager>.Get().EnemyList.Count; i++)
        {
            if (Singleton<MoreMountains.Tools.EnemyManager>.Get().EnemyList[i] && Singleton<MoreMountains.Tools.EnemyManager>.Get().EnemyList[i].ConditionState.CurrentState != MoreMountains.TopDownEngine.CharacterStates.CharacterConditions.Dead)
            {
                if (Vector3.Distance(transform.position, Singleton<MoreMountains.Tools.EnemyManager>.Get().EnemyList[i].transform.position) <= Distance)
                {
                    _target = Singleton<MoreMountains.Tools.EnemyManager>.Get().EnemyList[i].transform;
                    _targetScript = Singleton<MoreMountains.Tools.EnemyManager>.Get().EnemyList[i];
                    return;
                }
            }
        }
    }

    private void Explode()
    {
        if (isExploded) return;
        isExploded = true;
        // The arguments follow FxExplosion's param order: position, damage, critical rate 0,
        // owner. Damage is an integer from MinDamage to MaxDamage inclusive.
        Singleton<FxManager>.Get().SpawnFx(Explosion, transform.position, Random.Range(MinDamage, MaxDamage + 1), 0f, owner);
    }

    public override void OnHideImmediate(bool isDespawnToPool = true)
    {
        base.OnHideImmediate(isDespawnToPool);
        // The target is cleared before exploding, so a reused rune searches afresh.
        _target = null;
        _targetScript = null;
        Explode();
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (isExploded)return;
        // Touching an enemy explodes the rune directly without calling the hide path.
        if (collision.CompareTag("Enemy"))
            Explode();
    }
}

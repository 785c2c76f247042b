/*
 * Spins a damaging storm around its owner. Spawning it with the owner as param[0] pins it to the
 * owner's position, and OnUpdate keeps it there each frame. OnUpdate also swaps the Model child
 * for the Ending child lifeTime - 1 seconds after spawn. Trigger callbacks damage each "Enemy"
 * collider on first contact and then again every damageCDTime while it stays inside. The two maps
 * record when each collider was last hit and cache its Health. Both maps are emptied on spawn and
 * on hide, so a pooled instance starts with no history.
 */
using System.Collections.Generic;
using UnityEngine;
using MoreMountains.Feedbacks;
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;

/// <summary>
/// 刀刃风暴FX
/// </summary>
public class FxBladeStorm : FxBase
{
    /// <summary>
    /// 武器拥有者
    /// </summary>
    Character owner;

    /// <summary>
    /// 根节点
    /// </summary>
    Transform root;

    /// <summary>
    /// 模型
    /// </summary>
    GameObject model;
    /// <summary>
    /// 结束时的爆炸
    /// </summary>
    GameObject ending;

    /// <summary>
    /// 是否技能结束
    /// </summary>
    bool skillEnding;
    /// <summary>
    /// 技能结束时间
    /// </summary>
    float endingTime;
    /// <summary>
    /// 技能结束计时
    /// </summary>
    float endingTimer;

    /// <summary>
    /// Damage is Random.Range(minDamage, maxDamage + 1), an integer range that includes maxDamage,
    /// so the defaults of 2 and 2 always deal 2.
    /// </summary>
    public int minDamage = 2;

    public int maxDamage = 2;

    /// <summary>
    /// Seconds between repeat hits on the same collider.
    /// </summary>
    public float damageCDTime = 0.3f;

    /// <summary>
    /// Time of the last hit per collider; a parallel map caches the collider's Health so repeat
    /// hits skip GetComponent.
    /// </summary>
    Map<Collider2D, float> enemyList = new Map<Collider2D, float>();
    Map<Collider2D, Health> enemyAIList = new Map<Collider2D, Health>();

    public override void Awake()
    {
        model = transform.Find("Model").gameObject;
        ending = transform.Find("Ending").gameObject;
        // Computed once in Awake from lifeTime, so a lifeTime changed later is not picked up;
        // lifeTime 5 gives a switch 4 seconds after spawn.
        endingTime = lifeTime - 1;
    }

    public override void OnSpawn(params object[] param)
    {
        lifeTimer = lifeTime;
        // param[0] must be a Character; its transform becomes the follow target.
        owner = (Character)param[0];
        root = owner.transform;
        transform.position = root.position;
        transform.AddChild_ClearNothing(Singleton<FxManager>.Get().fxRoot);
        OnSpawn();
        enemyList.Clear();
        enemyAIList.Clear();

        model.SetActive(true);
        ending.SetActive(false);
        skillEnding = false;
        // Despite its name, this stores the spawn time that OnUpdate measures endingTime from.
        endingTimer = Time.time;

    }

    protected override void OnUpdate()
    {
        base.OnUpdate();

        transform.position = root.position;

        // skillEnding makes the Model/Ending swap happen once per spawn.
        if (!skillEnding && Time.time - endingTimer >= endingTime)
        {
            skillEnding = true;
            model.SetActive(false);
            ending.SetActive(true);
        }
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
                    enemyList[collision] = Time.time;
                    if (owner.ConditionState.CurrentState != CharacterStates.CharacterConditions.Dead)
                    {
                        //造成伤害
                        enemyAIList[collision].Damage(Random.Range(minDamage, maxDamage + 1), owner.gameObject, 0.1f, 0f, false, false, false, true);
                    }
                }
            }
            else
            {
                // First contact damages at once and registers the collider. The registration lets
                // later stays use the cooldown path.
                enemyList.Add(collision, Time.time);
                //造成伤害
                Health health = collision.GetComponent<Health>();
                // Calls Damage on the result of GetComponent<Health> with no null check, so every
                // collider tagged "Enemy" is expected to carry a Health.
                health.Damage(Random.Range(minDamage, maxDamage + 1), owner.gameObject, 0.1f, 0f, false, false, false, true);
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
                // Forgetting the collider on exit means an enemy that re-enters is hit again
                // immediately.
                enemyList.Remove(collision);
                enemyAIList.Remove(collision);
            }
        }
    }

    public override void OnHide(bool isDespawnToPool = true)
    {
        base.OnHide(isDespawnToPool);
        enemyList.Clear();
        enemyAIList.Clear();
    }
}

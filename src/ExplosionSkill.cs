/*
 * Spawns the effect here with an integer damage from MinDamage to MaxDamage inclusive; for
 * example, 5 and 8 give 5 to 8.
 */
using MoreMountains.TopDownEngine;
using UnityEngine;

public class ExplosionSkill : TriggerSkill
{
    public override void SpawnFx()
    {
        Singleton<FxManager>.Get().SpawnFx(SkillFx, transform.position, Random.Range(MinDamage, MaxDamage + 1), 0f, Owner);
    }
}

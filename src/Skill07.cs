/*
 * After starting the delay timer, spawns one damaging effect at this object's position with zero
 * rotation and unit scale.
 */
using MoreMountains.TopDownEngine;
using UnityEngine;

public class Skill07 : DelaySkill
{
    public override void SkillStart()
    {
        base.SkillStart();
        SpawnFx();
    }

    public override void SpawnFx()
    {
        Singleton<FxManager>.Get().SpawnFx(SkillFx, transform.position, Vector3.zero, Vector3.one, 
            Random.Range(MinDamage, MaxDamage + 1), 0f, Owner);
    }
    
}

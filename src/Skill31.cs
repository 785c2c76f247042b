/*
 * Spawns the effect at this object's position and passes the owner along.
 */
using MoreMountains.TopDownEngine;
using UnityEngine;

public class Skill31 : TriggerSkill
{
    public override void SpawnFx()
    {
        Singleton<FxManager>.Get().SpawnFx(SkillFx, transform.position, Owner);
    }
}

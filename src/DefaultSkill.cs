/*
 * Spawns the skill effect at this object's position, passing nothing else.
 */
using MoreMountains.TopDownEngine;

public class DefaultSkill : TriggerSkill
{
    public override void SpawnFx()
    {
        Singleton<FxManager>.Get().SpawnFx(SkillFx, transform.position);
    }
}

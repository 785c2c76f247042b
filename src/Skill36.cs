/*
 * Spawns the skill effect, passing only the owner to the manager.
 */
using MoreMountains.TopDownEngine;
using UnityEngine;
using HighlightingSystem;

public class Skill36 : TriggerSkill
{
    public override void SpawnFx()
    {
        Singleton<FxManager>.Get().SpawnFx(SkillFx, Owner);
    }
}

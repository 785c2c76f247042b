/*
 * A consumable skill that spawns its effect with the owner passed.
 */
using MoreMountains.TopDownEngine;
using UnityEngine;

public class Skill23 : ConsumableSkill
{
    public override void SpawnFx()
    {
        Singleton<FxManager>.Get().SpawnFx(SkillFx, Owner);
    }
}

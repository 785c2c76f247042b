/*
 * Sets the Vampire flag on the owner's health and attaches the effect to the owner for the delay's
 * length. The flag is cleared when the timer or SkillStop ends the skill.
 */
using MoreMountains.TopDownEngine;
using UnityEngine;

public class Skill28 : DelaySkill
{
    protected Health Health;

    public override void SetOwner(Character newOwner)
    {
        base.SetOwner(newOwner);
        Health = Owner.Health;
    }

    public override void SkillStart()
    {
        base.SkillStart();
        Health.Vampire = true;
        SpawnFx();
    }

    public override void SpawnFx()
    {
        Singleton<FxManager>.Get().SpawnFx(SkillFx, Owner.transform);
    }

    public override void CaseSkillStop()
    {
        base.CaseSkillStop();
        Health.Vampire = false;
    }
}

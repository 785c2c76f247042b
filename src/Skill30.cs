/*
 * Sets the BountyHunter flag on the owner's health for the delay's length and clears it when the
 * timer or SkillStop ends the skill.
 */
using MoreMountains.TopDownEngine;
using UnityEngine;

public class Skill30 : DelaySkill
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
        Health.BountyHunter = true;
    }

    public override void CaseSkillStop()
    {
        base.CaseSkillStop();
        Health.BountyHunter = false;
    }
}

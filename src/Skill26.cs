/*
 * Starts the owner's jump and makes its health force-invulnerable for the delay's length.
 * CaseSkillStop, reached from the timer or SkillStop, clears the flag. SetOwner must run first to
 * cache both components.
 */
using MoreMountains.TopDownEngine;
using UnityEngine;

public class Skill26 : DelaySkill
{
    protected CharacterJump2D CharacterJump2D;
    protected Health Health;

    public override void SetOwner(Character newOwner)
    {
        base.SetOwner(newOwner);
        CharacterJump2D = newOwner.CharacterJump;
        Health = Owner.Health;
    }

    public override void SkillStart()
    {
        base.SkillStart();
        CharacterJump2D.JumpStart();
        Health.ForceInvulnerable = true;
    }

    public override void CaseSkillStop()
    {
        base.CaseSkillStop();
        Health.ForceInvulnerable = false;
    }
}

/*
 * Turns on SplitShot for the current weapon and attaches the effect to the owner for the delay's
 * length. The flag is cleared on whichever weapon is current when the skill stops.
 */
using MoreMountains.TopDownEngine;
using UnityEngine;

public class Skill27 : DelaySkill
{
    protected CharacterHandleWeapon CharacterHandleWeapon;

    public override void SetOwner(Character newOwner)
    {
        base.SetOwner(newOwner);
        CharacterHandleWeapon = newOwner.CharacterHandleWeapon;
    }

    public override void SkillStart()
    {
        base.SkillStart();
        CharacterHandleWeapon.CurrentWeapon.SplitShot = true;
        Singleton<FxManager>.Get().SpawnFx(SkillFx, Owner.transform);
    }

    public override void CaseSkillStop()
    {
        base.CaseSkillStop();
        CharacterHandleWeapon.CurrentWeapon.SplitShot = false;
    }
}

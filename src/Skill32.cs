/*
 * Sets the FireRune flag on the owner's health for the delay's length and spawns the effect on the
 * weapon handler's WeaponAttachment. The flag is cleared when the timer or SkillStop ends the
 * skill.
 */
using MoreMountains.TopDownEngine;
using UnityEngine;

public class Skill32 : DelaySkill
{
    protected CharacterHandleWeapon CharacterHandleWeapon;
    protected Health Health;

    public override void SetOwner(Character newOwner)
    {
        base.SetOwner(newOwner);
        CharacterHandleWeapon = newOwner.CharacterHandleWeapon;
        Health = Owner.Health;
    }

    public override void SkillStart()
    {
        base.SkillStart();
        Health.FireRune = true;
        SpawnFx();
    }

    public override void SpawnFx()
    {
        Singleton<FxManager>.Get().SpawnFx(SkillFx, CharacterHandleWeapon.WeaponAttachment);
    }

    public override void CaseSkillStop()
    {
        base.CaseSkillStop();
        Health.FireRune = false;
    }
}

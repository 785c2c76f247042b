/*
 * Sets the IceRune flag on the owner's health for the delay's length and spawns the effect on the
 * WeaponAttachment of the handler cached in SetOwner. CaseSkillStop clears the flag when the timer
 * or SkillStop ends the skill.
 */
using MoreMountains.TopDownEngine;
using UnityEngine;
using HighlightingSystem;

public class Skill33 : DelaySkill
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
        Health.IceRune = true;
        SpawnFx();
    }

    public override void SpawnFx()
    {
        Singleton<FxManager>.Get().SpawnFx(SkillFx, CharacterHandleWeapon.WeaponAttachment);
    }

    public override void CaseSkillStop()
    {
        base.CaseSkillStop();
        Health.IceRune = false;
    }
}

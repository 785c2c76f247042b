/*
 * Sets QuantumEntanglement on the current weapon for the delay's length and attaches the effect to
 * the character model.
 */
using MoreMountains.TopDownEngine;
using UnityEngine;
using HighlightingSystem;

public class Skill19 : DelaySkill
{
    protected CharacterHandleWeapon CharacterHandleWeapon;

    public override void SetOwner(Character newOwner)
    {
        base.SetOwner(newOwner);
        // The handler must be cached here before SkillStart, because SkillStart reads its
        // CurrentWeapon.
        CharacterHandleWeapon = newOwner.CharacterHandleWeapon;
    }

    public override void SkillStart()
    {
        base.SkillStart();
        CharacterHandleWeapon.CurrentWeapon.QuantumEntanglement = true;
        Singleton<FxManager>.Get().SpawnFx(SkillFx, Owner.CharacterModel.transform);
    }

    public override void CaseSkillStop()
    {
        base.CaseSkillStop();
        CharacterHandleWeapon.CurrentWeapon.QuantumEntanglement = false;
    }
}

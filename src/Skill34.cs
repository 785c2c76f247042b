/*
 * Stops the current weapon through CaseWeaponStop, then makes the owner's health
 * force-invulnerable and spawns the effect for the delay's length. This class's CaseSkillStop
 * clears only the invulnerability flag.
 */
using HighlightingSystem;
using MoreMountains.TopDownEngine;
using UnityEngine;

public class Skill34 : DelaySkill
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
        CharacterHandleWeapon.CurrentWeapon.CaseWeaponStop();
        Health.ForceInvulnerable = true;
        SpawnFx();
    }

    public override void SpawnFx()
    {
        Singleton<FxManager>.Get().SpawnFx(SkillFx, Owner);
    }

    public override void CaseSkillStop()
    {
        base.CaseSkillStop();
        Health.ForceInvulnerable = false;
    }
}

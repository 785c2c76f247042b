/*
 * For the delay's length, sets the current weapon's skill damage ratio to 2 and recomputes its
 * damage, and marks the owner's health vulnerable. When the skill ends, it sets the ratio back to
 * 1, recomputes again and clears the flag.
 */
using HighlightingSystem;
using MoreMountains.TopDownEngine;

public class Skill22 : DelaySkill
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
        Health.Vulnerable = true;
        CharacterHandleWeapon.CurrentWeapon.SkillDamageCausedRatio = 2f;
        CharacterHandleWeapon.CurrentWeapon.UpdateDamageCaused();
        Singleton<FxManager>.Get().SpawnFx(SkillFx, Owner.transform);
    }

    public override void CaseSkillStop()
    {
        base.CaseSkillStop();
        Health.Vulnerable = false;
        // The ratio is set to 1 rather than to whatever value it had before the skill started.
        CharacterHandleWeapon.CurrentWeapon.SkillDamageCausedRatio = 1f;
        CharacterHandleWeapon.CurrentWeapon.UpdateDamageCaused();
    }

}

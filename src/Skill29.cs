/*
 * Slows the owner for the delay's length and spawns the effect on the current weapon's transform.
 */
using MoreMountains.TopDownEngine;
using UnityEngine;

public class Skill29 : DelaySkill
{
    [Header("减速比率")]
    public float SlowDownRatio;

    protected CharacterHandleWeapon CharacterHandleWeapon;
    protected CharacterMovement CharacterMovement;

    public override void SetOwner(Character newOwner)
    {
        base.SetOwner(newOwner);
        CharacterHandleWeapon = newOwner.CharacterHandleWeapon;
        CharacterMovement = newOwner.CharacterMovement;
    }

    public override void SkillStart()
    {
        base.SkillStart();
        // The ratio is adjusted by subtracting now and adding back later, rather than by
        // assignment; for example, 1 with a SlowDownRatio of 0.3 goes to 0.7 and then back to 1.
        CharacterMovement.MovementSpeedRatio -= SlowDownRatio;
        SpawnFx();
    }

    public override void SpawnFx()
    {
        Singleton<FxManager>.Get().SpawnFx(SkillFx, Owner, CharacterHandleWeapon.CurrentWeapon.transform);
    }

    public override void CaseSkillStop()
    {
        base.CaseSkillStop();
        CharacterMovement.MovementSpeedRatio += SlowDownRatio;
    }
}

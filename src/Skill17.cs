/*
 * Builds on the scaling skill: while it is active, the owner's health ignores melee attacks and a
 * shield effect is attached to the character model. The flag is cleared when the skill ends.
 */
using MoreMountains.TopDownEngine;
using UnityEngine;

public class Skill17 : ScaleSkill
{
    public GameObject ShieldFx;
    protected Health Health;

    public override void SetOwner(Character newOwner)
    {
        base.SetOwner(newOwner);
        Health = Owner.Health;
    }

    public override void SkillStart()
    {
        base.SkillStart();
        Health.IngoreMeleeAttack = true;
        Singleton<FxManager>.Get().SpawnFx(ShieldFx, Owner.CharacterModel.transform);
    }

    public override void CaseSkillStop()
    {
        base.CaseSkillStop();
        Health.IngoreMeleeAttack = false;
    }
}

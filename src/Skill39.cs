/*
 * A delayed skill that makes its owner invulnerable from SkillStart until CaseSkillStop, spawning
 * its effect on the owner.
 */
using MoreMountains.TopDownEngine;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class Skill39 : DelaySkill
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
        // ForceInvulnerable stays set until CaseSkillStop clears it after the base stop logic.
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

using MoreMountains.TopDownEngine;
using UnityEngine;

public class Skill08 : DelaySkill
{
    [Header("回复血量")]
    public int health;
    
    protected Health Health;

    public override void SetOwner(Character newOwner)
    {
        base.SetOwner(newOwner);
        Health = Owner.Health;
    }

    public override void SkillStart()
    {
        base.SkillStart();
        SpawnFx();
    }

    /// <summary>
    /// The heal is applied once when the delay ends or the skill is stopped.
    /// </summary>
    public override void CaseSkillStop()
    {
        base.CaseSkillStop();
        Health.AddHealth(health);
    }

    public override void SpawnFx()
    {
        Singleton<FxManager>.Get().SpawnFx(SkillFx, transform);
    }
    
}

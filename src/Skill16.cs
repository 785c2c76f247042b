/*
 * Spawns SkillFx at the owner on start. When the skill ends, it drops one damaging BulletFx 2.5
 * units above the owner before the base stop runs.
 */
using MoreMountains.TopDownEngine;
using UnityEngine;

public class Skill16 : DelaySkill
{
    [Header("弹幕特效")]
    public GameObject BulletFx;

    public override void SkillStart()
    {
        base.SkillStart();
        Singleton<FxManager>.Get().SpawnFx(SkillFx, Owner.transform.position);
    }

    public override void SpawnFx()
    {
        Singleton<FxManager>.Get().SpawnFx(BulletFx, Owner.transform.position + Vector3.up * 2.5f,
            Random.Range(MinDamage, MaxDamage + 1), Owner);
    }

    public override void CaseSkillStop()
    {
        SpawnFx();
        base.CaseSkillStop();
    }

}

/*
 * For the delay's length, subscribes to the owner's hit trigger so that each hit fires a ring of
 * BulletCount projectiles around the owner. The subscription is removed when the skill ends.
 */
using MoreMountains.TopDownEngine;
using UnityEngine;

public class Skill15 : DelaySkill
{
    [Header("弹幕数量")]
    public int BulletCount;
    [Header("弹幕特效")]
    public GameObject BulletFx;

    protected CharacterSkill CharacterSkill;

    public override void SetOwner(Character newOwner)
    {
        base.SetOwner(newOwner);
        CharacterSkill = Owner.CharacterSkill;
    }

    public override void BindTrigger()
    {
        CharacterSkill.OnHitTrigger += OnHitTrigger;
    }

    public override void OnHitTrigger()
    {
        // 一次性产生BulletCount枚子弹
        // 每枚子弹的角度相差一定角度
        float deltaAngle = 360f / BulletCount;
        Vector3 ownerPos = Owner.transform.position + Vector3.up;  // 略高与人物模型
        for (int i = 0; i < BulletCount; i++)
        {
            Singleton<FxManager>.Get().SpawnFx(BulletFx, ownerPos, Vector3.forward * (i * deltaAngle), 
                Vector3.one, Random.Range(MinDamage, MaxDamage + 1), 0f, Owner);
        }
    }

    public override void SkillStart()
    {
        base.SkillStart();
        BindTrigger();
        SpawnFx();
    }

    public override void SpawnFx()
    {
        Singleton<FxManager>.Get().SpawnFx(SkillFx, Owner.transform);
    }

    public override void CaseSkillStop()
    {
        base.CaseSkillStop();
        CharacterSkill.OnHitTrigger -= OnHitTrigger;
    }
}

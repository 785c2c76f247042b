/*
 * Each use fires BulletCount projectiles in a full circle from half a unit above the owner, each
 * with its own damage roll; for example, 6 bullets are 60 degrees apart.
 */
using MoreMountains.TopDownEngine;
using UnityEngine;

public class Skill25 : ConsumableSkill
{
    [Header("弹幕数量")]
    public int BulletCount;

    public override void SpawnFx()
    {
        // 一次性产生BulletCount枚子弹
        // 每枚子弹的角度相差一定角度
        float deltaAngle = 360f / BulletCount;
        Vector3 ownerPos = Owner.transform.position + Vector3.up * 0.5f;  // 略高与人物模型
        for (int i = 0; i < BulletCount; i++)
        {
            Singleton<FxManager>.Get().SpawnFx(SkillFx, ownerPos, Vector3.forward * (i * deltaAngle),
                Vector3.one, Random.Range(MinDamage, MaxDamage + 1), 0f, Owner);
        }
    }
}

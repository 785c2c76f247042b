/*
 * Each firing of the lasting skill strikes a random point within posOffset of the owner on x and
 * y, with random damage.
 */
using MoreMountains.TopDownEngine;
using UnityEngine;

public class Skill14 : LastingSkill
{
    [Header("生成闪电范围")]
    public float posOffset;

    public override void SpawnFx()
    {
        Vector3 ownerPos = Owner.transform.position;
        Singleton<FxManager>.Get().SpawnFx(SkillFx, ownerPos + new Vector3(Random.Range(-posOffset, posOffset), Random.Range(-posOffset, posOffset)),
            Vector3.zero, Vector3.one,
            Random.Range(MinDamage, MaxDamage + 1), 0f, Owner);
    }
}

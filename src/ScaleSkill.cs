/*
 * Scales the owner uniformly by scaleRatio for the delay's length and sets its scale to
 * Vector3.one when the skill ends. The effect is spawned only if SkillFx is assigned.
 */
using UnityEngine;
using DG.Tweening;

public class ScaleSkill : DelaySkill
{
    [Header("缩放比例")]
    public float scaleRatio;
    
    public override void SkillStart()
    {
        base.SkillStart();
        SpawnFx();
        Owner.transform.localScale = Vector3.one * scaleRatio;
    }
    
    public override void SpawnFx()
    {
        if (SkillFx)
        {
            Singleton<FxManager>.Get().SpawnFx(SkillFx, transform.position);
        }
    }

    public override void CaseSkillStop()
    {
        base.CaseSkillStop();
        Owner.transform.localScale = Vector3.one;
    }
}

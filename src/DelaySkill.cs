/*
 * Ends a trigger skill after DelayTime seconds: SkillStart runs a coroutine that calls
 * CaseSkillStop when the wait ends, and SkillStop cancels any pending wait and ends the skill at
 * once.
 */
using System.Collections;
using HighlightingSystem;
using MoreMountains.TopDownEngine;
using UnityEngine;

public class DelaySkill : TriggerSkill
{
    [Header("延迟时间")]
    public float DelayTime;

    private Coroutine delayCoroutine;

    public override void SkillStart()
    {
        delayCoroutine = StartCoroutine(StartDelay());
    }

    public virtual IEnumerator StartDelay()
    {
        yield return new WaitForSeconds(DelayTime);
        CaseSkillStop();
    }

    public override void SkillStop()
    {
        if (delayCoroutine != null)
        {
            StopCoroutine(delayCoroutine);
            delayCoroutine = null;
        }
        CaseSkillStop();
    }
}

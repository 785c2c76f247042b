/*
 * A consumable skill that makes the owner's health force-invulnerable for DelayTime seconds. The
 * timer coroutine or SkillStop ends it, and CaseSkillStop clears the flag.
 */
using MoreMountains.TopDownEngine;
using HighlightingSystem;
using System.Collections;
using UnityEngine;

public class Skill04 : ConsumableSkill
{
    [Header("延迟时间")]
    public float DelayTime;

    private Coroutine delayCoroutine;

    public override void SkillStart()
    {
        base.SkillStart();
        delayCoroutine = StartCoroutine(StartDelay());
        // Setting the flag after the coroutine starts is fine, because even a zero-second wait
        // yields first, so CaseSkillStop cannot run before this line.
        Health.ForceInvulnerable = true;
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

    public override void CaseSkillStop()
    {
        base.CaseSkillStop();
        Health.ForceInvulnerable = false;
    }


}

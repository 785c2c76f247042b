/*
 * Repeats the skill effect at random intervals for a fixed duration. StartLasting records the
 * start times, draws an interval between MinFrequency and MaxFrequency, and fires once. On each
 * frame, Update then ends the skill once LastingTime has passed, or fires again when the current
 * interval has elapsed and draws a new one.
 */
using HighlightingSystem;
using MoreMountains.TopDownEngine;
using UnityEngine;

public class LastingSkill : TriggerSkill
{
    [Header("持续时间")]
    public float LastingTime;
    [Header("最小频率")]
    public float MinFrequency;
    [Header("最大频率")]
    public float MaxFrequency;

    private bool isLasting;
    private float startTime;
    private float everyEventStartTime;
    private float curFrequency;

    public override void SkillStart()
    {
        StartLasting();
    }

    public virtual void StartLasting()
    {
        // A second start while the skill is already lasting is ignored, so the running timer is
        // not reset.
        if (isLasting)
        {
            return;
        }
        
        isLasting = true;
        startTime = Time.time;
        everyEventStartTime = Time.time;
        curFrequency = Random.Range(MinFrequency, MaxFrequency);
        SpawnFx();
    }

    public override void CaseSkillStop()
    {
        base.CaseSkillStop();
        isLasting = false;
    }

    public override void SkillStop()
    {
        CaseSkillStop();
    }

    protected override void Update()
    {
        base.Update();

        if (isLasting)
        {
            // The duration test runs before the interval test, so no effect fires on the frame the
            // skill ends.
            if (Time.time - startTime >= LastingTime)
            {
                CaseSkillStop();
                return;
            }
            else if (Time.time - everyEventStartTime >= curFrequency)
            {
                everyEventStartTime = Time.time;
                curFrequency = Random.Range(MinFrequency, MaxFrequency);
                SpawnFx();
            }
        }
    }
    
}

/*
 * Lays a trail of effects behind the owner while the skill lasts, and the list is reset on each
 * start.
 */
using MoreMountains.TopDownEngine;
using UnityEngine;
using System.Collections.Generic;

public class Skill13 : LastingSkill
{
    private List<Transform> fxList = new List<Transform>();

    public override void SkillStart()
    {
        fxList.Clear();
        base.SkillStart();
    }

    public override void SpawnFx()
    {
        Vector3 ownerPos = Owner.transform.position;
        // An effect is added when the list is empty or the owner is at least one unit from the
        // last effect on x or y. The empty check runs first, so the list is never indexed when
        // empty.
        if (fxList.Count == 0 || 
            Mathf.Abs(ownerPos.x - fxList[fxList.Count - 1].position.x) >= 1 ||
            Mathf.Abs(ownerPos.y - fxList[fxList.Count - 1].position.y) >= 1)
        {
            fxList.Add(Singleton<FxManager>.Get().SpawnFx(SkillFx, Owner.transform.position, Owner.gameObject, 0f, 0f).transform);
        }
    }
}

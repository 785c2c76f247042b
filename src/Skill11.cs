/*
 * Spawns the skill effect with random damage and the owner, then starts the owner's charge move
 * using the component cached in SetOwner.
 */
using MoreMountains.TopDownEngine;
using DG.Tweening;
using HighlightingSystem;
using UnityEngine;

public class Skill11 : TriggerSkill
{
    protected CharacterCharge2D CharacterCharge2D;

    public override void SetOwner(Character newOwner)
    {
        base.SetOwner(newOwner);
        CharacterCharge2D = newOwner.CharacterCharge;
    }

    public override void SpawnFx()
    {
        Singleton<FxManager>.Get().SpawnFx(SkillFx, Random.Range(MinDamage, MaxDamage + 1), Owner);
        CharacterCharge2D.ChargeStart();
    }
}

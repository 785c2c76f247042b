/*
 * Triggers a melee attack through the owner's weapon handler and plays SkillSfx at position zero.
 */
using MoreMountains.TopDownEngine;
using HighlightingSystem;
using MoreMountains.Tools;
using DarkTonic.MasterAudio;
using UnityEngine;

public class Skill09 : TriggerSkill
{
    protected CharacterHandleWeapon CharacterHandleWeapon;

    public override void SetOwner(Character newOwner)
    {
        base.SetOwner(newOwner);
        // The handler is cached when the owner is set, so SetOwner must run before SpawnFx.
        CharacterHandleWeapon = newOwner.CharacterHandleWeapon;
    }

    public override void SpawnFx()
    {
        CharacterHandleWeapon.Melee();
        SoundManager.Instance.PlaySound(SkillSfx, Vector3.zero, false);
    }
}

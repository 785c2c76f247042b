/*
 * Fires the skill effect as a projectile from the owner's current weapon, using the weapon's spawn
 * point, rotation and scale, with integer damage from MinDamage to MaxDamage inclusive.
 */
using MoreMountains.TopDownEngine;
using MoreMountains.Tools;
using HighlightingSystem;
using DarkTonic.MasterAudio;
using UnityEngine;

public class ProjectileSkill : TriggerSkill
{
    protected CharacterHandleWeapon CharacterHandleWeapon;

    public override void SetOwner(Character newOwner)
    {
        base.SetOwner(newOwner);
        CharacterHandleWeapon = newOwner.CharacterHandleWeapon;
    }

    public override void SpawnFx()
    {
        Weapon weapon = CharacterHandleWeapon.CurrentWeapon;
        // Refreshes the weapon's spawn point before SpawnPosition is read.
        weapon.DetermineSpawnPosition();
        Singleton<FxManager>.Get().SpawnFx(SkillFx, weapon.SpawnPosition, weapon.transform.eulerAngles, weapon.transform.localScale,
            Random.Range(MinDamage, MaxDamage + 1), 0f, Owner);
    }
    
}

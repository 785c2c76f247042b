/*
 * While the skill lasts, each firing shoots three projectiles from the current weapon in a fan,
 * and all three share one damage roll.
 */
using UnityEngine;
using MoreMountains.TopDownEngine;
using MoreMountains.Tools;
using HighlightingSystem;
using DarkTonic.MasterAudio;

public class Skill03 : LastingSkill
{
    [Header("子弹角度偏移")]
    public float angleDelta;

    protected CharacterHandleWeapon CharacterHandleWeapon;

    public override void SetOwner(Character newOwner)
    {
        base.SetOwner(newOwner);
        CharacterHandleWeapon = newOwner.CharacterHandleWeapon;
    }

    public override void SpawnFx()
    {
        Weapon weapon = CharacterHandleWeapon.CurrentWeapon;
        weapon.DetermineSpawnPosition();
        int damage = Random.Range(MinDamage, MaxDamage + 1);

        // 一次性产生3发子弹
        for (int i = 0; i < 3; i++)
        {
            // The value i - 1 runs -1, 0 and 1, so with an angleDelta of 15 the shots are rotated
            // about Z by -15, 0 and +15 degrees from the weapon.
            Singleton<FxManager>.Get().SpawnFx(SkillFx, weapon.SpawnPosition, weapon.transform.eulerAngles + Vector3.forward * angleDelta * (i - 1),
                weapon.transform.localScale, damage, 0f, Owner);
        }
    }
    
}

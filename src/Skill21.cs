/*
 * Spawns the effect three units along the weapon's right axis from the owner, rotated like the
 * weapon. The offset is multiplied by the weapon's x scale, so a scale of -1 places it on the
 * opposite side.
 */
using MoreMountains.TopDownEngine;

public class Skill21 : TriggerSkill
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
        Singleton<FxManager>.Get().SpawnFx(SkillFx, Owner.transform.position + weapon.transform.right.normalized * 3 * weapon.transform.localScale.x,
            weapon.transform.eulerAngles, Owner);
    }
}

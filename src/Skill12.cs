/*
 * Spawns the effect with weapon data chosen by the owner's level.
 */
using MoreMountains.TopDownEngine;
using MoreMountains.Tools;

public class Skill12 : TriggerSkill
{
    public override void SpawnFx()
    {
        Singleton<FxManager>.Get().SpawnFx(SkillFx, WeaponManager.GetWeaponDataByLv(Owner.Lv), Owner);
    }
}

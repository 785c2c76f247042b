/*
 * A trigger skill whose effect removes every enemy bullet and then spawns its effect at its
 * position.
 */
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class Skill38 : TriggerSkill
{
    public override void SpawnFx()
    {
        Singleton<EnemyBulletManager>.Get().RemoveAllBullet();
        Singleton<FxManager>.Get().SpawnFx(SkillFx, transform.position);
    }
}

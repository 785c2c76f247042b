/*
 * Each use spawns the effect, and every second use adds MaximumHealth of empty maximum health, so
 * uses 2, 4 and 6 grant it.
 */
using MoreMountains.TopDownEngine;
using UnityEngine;

public class Skill20 : ConsumableSkill
{
    [Header("增加血量上限")]
    public int MaximumHealth;

    private int SacrificeCount;

    public override void SpawnFx()
    {
        SacrificeCount++;
        if (SacrificeCount % 2 == 0)
        {
            Health.AddEmptyMaximumHealth(MaximumHealth);
        }
        Singleton<FxManager>.Get().SpawnFx(SkillFx, transform);
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using MoreMountains.InventoryEngine;
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SkillTests : GameTest
{
    const string Hud = "UIRoot/CanvasRoot/prefab_ui_gamepanel/";
    const string Wheel = "UIRoot/CanvasRoot/prefab_ui_luckywheelpanel/";

    static Character Player => LevelManager.Instance.Player;
    static CharacterSkill Skills => Player.CharacterSkill;
    static Health Health => Player.Health;
    static T HudPart<T>(string path) where T : Component => GameObject.Find(Hud + path).GetComponent<T>();

    /// <summary>A skill upgraded to lv, as the upgrade screen leaves it.</summary>
    static void SaveSkillLevel(int itemId, int lv)
    {
        SkillManager.SkillLv[itemId - 1] = lv;
        SkillManager.Save();
    }

    /// <summary>The skill prefab a data entry equips: its level is the prefab name's last digit.</summary>
    static string PrefabName(Skill skill) => skill.name.Replace("(Clone)", "");

    static Weapon Gun => Player.CharacterHandleWeapon.CurrentWeapon;
    static void During(float seconds) => EngineLoop.Step(Mathf.RoundToInt(seconds / EngineLoop.FrameTime));

    /// <summary>The live effects of that prefab under the "Fx" root.</summary>
    static List<FxBase> Effects(string name) =>
        Singleton<FxManager>.Get().fxRoot.GetComponentsInChildren<FxBase>().Where(f => f.name == name).ToList();
    static FxBase Effect(string name) => Assert.Single(Effects(name));

    static void Pick(string item, int quantity) =>
        MMInventoryEvent.Trigger(MMInventoryEventType.Pick, null, "MainInventory", Resources.Load<InventoryItem>("Data/" + item), quantity, 0);

    /// <summary>Presses a skill button and plays out the close-up; true if the skill started.</summary>
    static bool Use(int slot)
    {
        var skill = slot == 1 ? Skills.Skill1 : Skills.Skill2;
        if (slot == 1) InputManager.Instance.Skill1ButtonDown();
        else InputManager.Instance.Skill2ButtonDown();
        EngineLoop.Step(40);
        return !skill.Cooldown.Ready();
    }

    [Fact]
    public void SavedSkillsAreEquippedAtTheirLevel()
    {
        // Skill 1 saved as ItemID 5 at level 2; skill 2 unsaved (-1): the character's own skill 2,
        // 25 for the first character, at level 3.
        StartRun(seed: 7, save: () =>
        {
            ES3.Save("Skill1", 5);
            SaveSkillLevel(5, 2);
            SaveSkillLevel(25, 3);
        });

        Assert.Equal(39 + 5, SkillManager.CurSkill1Id);
        Assert.Equal(78 + 25, SkillManager.CurSkill2Id);
        Assert.Equal("prefab_skill_05_2", PrefabName(Skills.Skill1));
        Assert.Equal("prefab_skill_25_3", PrefabName(Skills.Skill2));
        Assert.Equal(1, Skills.Skill1.Index);
        Assert.Equal(2, Skills.Skill2.Index);
        Assert.Same(Player.transform, Skills.Skill1.transform.parent);
        // The save keeps the ItemIDs; both skills are unlocked in the wiki and shown on the HUD.
        Assert.Equal(5, ES3.Load<int>("Skill1"));
        Assert.Equal(25, ES3.Load<int>("Skill2"));
        Assert.Equal(new[] { 5, 25 }, ES3.Load<int[]>("SkillWikiList"));
        Assert.True(GameObject.Find(Hud + "bottomright/skill1").activeSelf);
        Assert.True(GameObject.Find(Hud + "bottomright/grid/skill2").activeSelf);

        // The next level equips the same skills again, once each.
        NextLevel();
        Assert.Equal(39 + 5, SkillManager.CurSkill1Id);
        Assert.Equal("prefab_skill_05_2", PrefabName(Skills.Skill1));
        Assert.Single(Player.GetComponentsInChildren<Skill>(), s => s.Index == 1);
        AssertNoErrors();
    }

    [Fact]
    public void ASkillStartsAfterItsCloseUpAndCoolsDownOnTheHud()
    {
        // The first character's skill 1 is ItemID 1: a projectile with a 10 s cooldown.
        StartRun(seed: 7);
        var button = HudPart<Button>("bottomright/skill1");
        var mask = HudPart<Image>("bottomright/skill1/skillmask");
        var timer = HudPart<Text>("bottomright/skill1/timer");

        Click(Hud + "bottomright/skill1");
        EngineLoop.Step();
        // The close-up pauses the game; the skill waits for it.
        var closeUp = GameObject.Find(Hud + "skillcloseup");
        Assert.NotNull(closeUp);
        Assert.Equal(SkillManager.GetSkillListData(1).ItemName, HudPart<Text>("skillcloseup/base/skillname").text);
        Assert.Equal(0f, Time.timeScale);
        Assert.Single(Effects("fx_smoke"));
        Assert.Empty(Effects("fx_projectile"));
        Assert.True(button.interactable);

        // 0.5 s of close-up, then 0.1 s of game time: the skill starts and its cooldown runs.
        Assert.True(EngineLoop.StepUntil(() => Effects("fx_projectile").Count == 1, 60));
        Assert.False(closeUp.activeSelf);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(button.interactable);
        Assert.Equal(MMCooldown.CooldownStates.Consuming, Skills.Skill1.Cooldown.CooldownState);
        EngineLoop.Step(100);
        Assert.Equal(Skills.Skill1.Cooldown.CurrentDurationLeft / 10f, mask.fillAmount, 3);
        Assert.Equal(((int)Skills.Skill1.Cooldown.CurrentDurationLeft + 1).ToString(), timer.text);

        // While it cools down neither the skill nor the wheel can be used (the first shot is over).
        Assert.Empty(Effects("fx_projectile"));
        InputManager.Instance.Skill1ButtonDown();
        Click(Hud + "bottomright/luckywheel");
        EngineLoop.Step(30);
        Assert.Empty(Effects("fx_projectile"));
        Assert.False(closeUp.activeSelf);
        Assert.Null(View("prefab_ui_luckywheelpanel"));

        // Once the 10 s are over the button is ready again.
        Assert.True(EngineLoop.StepUntil(() => button.interactable, 500));
        Assert.Equal(0f, mask.fillAmount);
        Assert.Equal("", timer.text);
        Assert.True(Skills.Skill1.Cooldown.Ready());
        AssertNoErrors();
    }

    [Fact]
    public void ConsumableSkillsChargeTheirCostOrRefuse()
    {
        // Skill 1: ItemID 20 costs 2 hearts (2 health points each); skill 2: ItemID 25 costs
        // 2 armour, else 2 hearts.
        StartRun(seed: 7, save: () =>
        {
            ES3.Save("Skill1", 20);
            ES3.Save("Skill2", 25);
        });
        Health.CurrentHealth = 6;
        Health.CurrentArmor = 0;

        Assert.True(Use(1));
        Assert.Equal(2, Health.CurrentHealth);

        // Armour first; with neither 2 armour nor more than 2 health nothing is spent.
        Health.CurrentArmor = 2;
        Assert.True(Use(2));
        Assert.Equal((0, 2), (Health.CurrentArmor, Health.CurrentHealth));
        Assert.True(EngineLoop.StepUntil(() => Skills.Skill2.Cooldown.Ready(), 1100));
        Assert.False(Use(2));
        Assert.Equal((0, 2), (Health.CurrentArmor, Health.CurrentHealth));

        // Coins (ItemID 23, 10 coins) and armour (ItemID 4, 1 armour), equipped as the wheel does.
        Skills.EquipSkill1(SkillManager.GetSkillListData(23));
        EngineLoop.Step();
        Pick("data_item_coin", 5);
        Assert.False(Use(1));
        Assert.Equal(5, Player.CharacterInventory.MainInventory.GetQuantity("coin"));
        Pick("data_item_coin", 10);
        Assert.True(Use(1));
        Assert.Equal(5, Player.CharacterInventory.MainInventory.GetQuantity("coin"));

        Skills.EquipSkill1(SkillManager.GetSkillListData(4));
        EngineLoop.Step();
        Assert.False(Use(1));
        Health.CurrentArmor = 1;
        Assert.True(Use(1));
        Assert.Equal(0, Health.CurrentArmor);
        AssertNoErrors();
    }

    static DamageOnTouch enemyBullet;

    /// <summary>Each skill by ItemID: what to set up before its button is pressed, then its own effect,
    /// checked from 0.2 s after it started (and, for lasting ones, at their end).</summary>
    static readonly Dictionary<int, (Action arrange, Action effect)> SkillEffects = new Dictionary<int, (Action, Action)>
    {
        [1] = (null, () =>
        {
            var shot = Effect("fx_projectile").GetComponent<DamageOnTouch>();
            Assert.Same(Player, shot.OwnerScript);
            Assert.InRange(shot.DamageCaused, 3, 5);
        }),
        [2] = (null, () => Assert.Equal(Player.transform.position, Effect("fx_iceruneexplosion").transform.position)),
        [3] = (null, () =>
        {
            // A fan of three bullets, 15 degrees apart around the aim.
            var angles = Effects("fx_projectile").Select(f => Mathf.DeltaAngle(Gun.transform.eulerAngles.z, f.transform.eulerAngles.z)).OrderBy(a => a);
            Assert.Equal(new[] { -15f, 0f, 15f }, angles.Select(a => Mathf.Round(a)));
        }),
        [4] = (() => Health.CurrentArmor = 1, () =>
        {
            Assert.True(Health.ForceInvulnerable);
            During(2);
            Assert.False(Health.ForceInvulnerable);
        }),
        [5] = (null, () =>
        {
            // The bouncing shot flies on along the gun's aim.
            var shot = Effect("fx_bounce").transform;
            var from = shot.position;
            During(0.5f);
            Assert.Equal(4f, Vector3.Dot(shot.position - from, Gun.transform.right), 1);
        }),
        [6] = (null, () =>
        {
            var blast = Effect("fx_explosion").GetComponent<DamageOnTouch>();
            Assert.Same(Player, blast.OwnerScript);
            Assert.InRange(blast.DamageCaused, 5, 8);
        }),
        [7] = (null, () => Assert.Same(Player, Effect("fx_laser").GetComponentInChildren<DamageOnTouch>().OwnerScript)),
        [8] = (() => Health.CurrentHealth = 2, () =>
        {
            // The heal comes at the end, and the input block ends with it.
            Assert.Equal(2, Health.CurrentHealth);
            Assert.True(InputManager.AttackDashJumpBlock);
            During(2);
            Assert.Equal(4, Health.CurrentHealth);
            Assert.False(InputManager.AttackDashJumpBlock);
        }),
        [9] = (() =>
        {
            var melee = new GameObject("knife").AddComponent<Weapon>();
            melee.transform.SetParent(Player.transform, false);
            melee.SetOwner(Player, Player.CharacterHandleWeapon);
            Player.CharacterHandleWeapon.CurrentMeleeWeapon = melee;
        }, () =>
        {
            Assert.Equal(Weapon.WeaponStates.WeaponDelayBetweenUses, Player.CharacterHandleWeapon.CurrentMeleeWeapon.WeaponState.CurrentState);
            Player.CharacterHandleWeapon.CurrentMeleeWeapon = null;
        }),
        [10] = (null, () =>
        {
            Assert.Equal(Vector3.one * 1.5f, Player.transform.localScale);
            During(3);
            Assert.Equal(Vector3.one, Player.transform.localScale);
        }),
        [11] = (null, () =>
        {
            Assert.Equal(Player.gameObject, Effect("fx_charge").GetComponent<DamageOnTouch>().Owner);
            Assert.InRange(Effect("fx_charge").GetComponent<DamageOnTouch>().DamageCaused, 4, 6);
        }),
        [12] = (() =>
        {
            // The funnel copies a weapon of the player's level: the data give each weapon its
            // prefab (filled here with the player's own gun until the weapon data carry theirs).
            var gun = Resources.Load<GameObject>("Characters/prefab_player_1_0").transform.Find("weapon").GetComponent<Weapon>();
            foreach (var weapon in WeaponManager.WeaponDataList.Where(w => w.EquippableWeapon == null)) weapon.EquippableWeapon = gun;
        }, () => Assert.NotNull(Effect("fx_funnel").GetComponentInChildren<Weapon>())),
        [13] = (null, () =>
        {
            // A new piece of fire only after the owner has moved a unit.
            During(1);
            Assert.Single(Effects("fx_fire"));
            Player.transform.position += Vector3.right * 2;
            During(0.5f);
            Assert.Equal(2, Effects("fx_fire").Count);
        }),
        [14] = (null, () =>
        {
            foreach (var strike in Effects("fx_strike"))
                Assert.True(Vector3.Distance(strike.transform.position, Player.transform.position) < 6);
            Assert.NotEmpty(Effects("fx_strike"));
        }),
        [15] = (null, () =>
        {
            // Each hit taken while it lasts fires a ring of eight bullets.
            Health.Damage(2, null, 0f, 0f, false, false, false);
            Assert.Equal(8, Effects("fx_projectile").Count);
        }),
        [16] = (null, () =>
        {
            Assert.Empty(Effects("fx_blackdragonwave"));
            During(1);
            Assert.Equal(Player.transform.position.y + 2.5f, Effect("fx_blackdragonwave").transform.position.y, 1);
        }),
        [17] = (null, () =>
        {
            Assert.Equal(Vector3.one * 1.5f, Player.transform.localScale);
            Assert.True(Health.IngoreMeleeAttack);
            During(2);
            Assert.Equal(Vector3.one, Player.transform.localScale);
            Assert.False(Health.IngoreMeleeAttack);
        }),
        [18] = (null, () => Assert.Equal(Player.transform.position, Effect("fx_puppet").transform.position)),
        [19] = (null, () =>
        {
            Assert.True(Gun.QuantumEntanglement);
            During(3);
            Assert.False(Gun.QuantumEntanglement);
        }),
        [20] = (null, () =>
        {
            // Maximum health grows on every second sacrifice.
            int max = Health.MaximumHealth;
            Assert.True(EngineLoop.StepUntil(() => Skills.Skill1.Cooldown.Ready(), 600));
            Health.CurrentHealth = 6;
            Assert.True(Use(1));
            Assert.Equal(max + 2, Health.MaximumHealth);
        }),
        [21] = (null, () =>
        {
            var ahead = Player.transform.position + Gun.transform.right * 3 * Gun.transform.localScale.x;
            Assert.True(Vector3.Distance(ahead, Effect("fx_crystalwall").transform.position) < 0.01f);
        }),
        [22] = (null, () =>
        {
            Assert.True(Health.Vulnerable);
            Assert.Equal(2 * Gun.OriginalDamageCaused, Gun.DamageCaused);
            During(3);
            Assert.False(Health.Vulnerable);
            Assert.Equal(Gun.OriginalDamageCaused, Gun.DamageCaused);
        }),
        [23] = (() => Pick("data_item_coin", 10), () => Assert.NotNull(Effect("fx_dice"))),
        [24] = (() => Pick("data_item_coin", 15), () =>
        {
            Assert.Equal(5, Player.CharacterInventory.MainInventory.GetQuantity("coin"));
            Assert.NotNull(Effect("fx_follow"));
        }),
        [25] = (() => Health.CurrentArmor = 2, () => Assert.Equal(12, Effects("fx_projectile").Count)),
        [26] = (null, () =>
        {
            Assert.True(Player.CharacterJump._jumping);
            Assert.True(Health.ForceInvulnerable);
            During(0.5f);
            Assert.False(Health.ForceInvulnerable);
        }),
        [27] = (null, () =>
        {
            Assert.True(Gun.SplitShot);
            During(4);
            Assert.False(Gun.SplitShot);
        }),
        [28] = (null, () =>
        {
            Assert.True(Health.Vampire);
            During(4);
            Assert.False(Health.Vampire);
        }),
        [29] = (null, () =>
        {
            Assert.NotNull(Effect("fx_flamethrower"));
            Assert.Equal(0.7f, Player.CharacterMovement.MovementSpeedRatio, 3);
            During(2);
            Assert.Equal(1f, Player.CharacterMovement.MovementSpeedRatio, 3);
        }),
        [30] = (null, () =>
        {
            Assert.True(Health.BountyHunter);
            During(6);
            Assert.False(Health.BountyHunter);
        }),
        [31] = (null, () => Assert.Equal(Player.transform.position, Effect("fx_turret").transform.position)),
        [32] = (null, () =>
        {
            Assert.True(Health.FireRune);
            During(4);
            Assert.False(Health.FireRune);
        }),
        [33] = (null, () =>
        {
            Assert.True(Health.IceRune);
            During(4);
            Assert.False(Health.IceRune);
        }),
        [34] = (() => Gun.WeaponInputStart(), () =>
        {
            Assert.Equal(Weapon.WeaponStates.WeaponIdle, Gun.WeaponState.CurrentState);
            Assert.True(Health.ForceInvulnerable);
            Assert.NotNull(Effect("fx_realsteel"));
            During(2);
            Assert.False(Health.ForceInvulnerable);
        }),
        [35] = (null, () => Assert.NotNull(Effect("fx_vine"))),
        [36] = (null, () =>
        {
            Player.transform.position += Vector3.up;
            EngineLoop.Step();
            Assert.Equal(Player.transform.position, Effect("fx_bladestorm").transform.position);
        }),
        [37] = (null, () =>
        {
            // Hidden until hit; the cooldown only starts then.
            Assert.True(Player.Stealth);
            Assert.False(Player.CharacterSprite.enabled);
            Assert.True(Skills.Skill2.Cooldown.Ready());
            Health.Damage(2, null, 0f, 0f, false, false, false);
            Assert.False(Player.Stealth);
            Assert.True(Player.CharacterSprite.enabled);
            Assert.False(Skills.Skill2.Cooldown.Ready());
        }),
        [38] = (() => Singleton<EnemyBulletManager>.Get().AddBullet(enemyBullet = new GameObject("enemybullet").AddComponent<DamageOnTouch>()),
            () => Assert.False(enemyBullet.gameObject.activeSelf)),
        [39] = (null, () =>
        {
            Assert.True(Health.ForceInvulnerable);
            Assert.NotNull(Effect("fx_replica"));
            During(2);
            Assert.False(Health.ForceInvulnerable);
        }),
    };

    [Fact]
    public void EverySkillReachesItsEffect()
    {
        // All 39 skills: those with a class of their own (Skill03 to Skill39) and the generic kinds.
        var classes = typeof(Skill03).Assembly.GetTypes().Where(t => System.Text.RegularExpressions.Regex.IsMatch(t.Name, @"^Skill\d\d$"))
            .Select(t => t.Name).ToList();
        Assert.Equal(Enumerable.Range(1, 39), SkillEffects.Keys.OrderBy(i => i));
        StartRun(seed: 7);

        foreach (var (id, (arrange, effect)) in SkillEffects)
        {
            int slot = id <= 24 ? 1 : 2;
            var data = SkillManager.GetSkillListData(id);
            if (slot == 1) Skills.EquipSkill1(data);
            else Skills.EquipSkill2(data);
            EngineLoop.Step();
            var skill = slot == 1 ? Skills.Skill1 : Skills.Skill2;
            Assert.Equal(classes.Contains("Skill" + id.ToString("00")), skill.GetType().Name == "Skill" + id.ToString("00"));
            Health.CurrentHealth = 6;
            arrange?.Invoke();

            if (slot == 1) InputManager.Instance.Skill1ButtonDown();
            else InputManager.Instance.Skill2ButtonDown();
            EngineLoop.Step(40);
            effect();
            // Effects run out before the next skill.
            EngineLoop.Step(400);
            AssertNoErrors();
        }
    }

    [Fact]
    public void TheLuckyWheelEquipsWhatCharacterSkillLoadsNextLevel()
    {
        // The wheel's six slots are ItemIDs 1 to 6 (saved as ItemID - 1), all upgraded to level 2.
        StartRun(seed: 7, save: () => { for (int id = 1; id <= 6; id++) SaveSkillLevel(id, 2); });
        MMInventoryEvent.Trigger(MMInventoryEventType.Pick, null, "MainInventory", Resources.Load<InventoryItem>("Data/data_item_key"), 1, 0);

        Click(Hud + "bottomright/luckywheel");
        Assert.NotNull(View("prefab_ui_luckywheelpanel"));
        // Equipping before a spin has landed does nothing.
        Click(Wheel + "right/equipbtn");
        Assert.Equal("prefab_skill_01_2", PrefabName(Skills.Skill1));

        // A roll spends the key and lands on a slot, which is selected for equipping.
        Click(Wheel + "center/rollbtn");
        Assert.Equal(0, Player.CharacterInventory.MainInventory.GetQuantity("key"));
        var name = GameObject.Find(Wheel + "right/curskill/name").GetComponent<Text>();
        Assert.True(EngineLoop.StepUntil(() => name.text != "未选择", 1000));
        int id = SkillManager.SkillData1List.First(d => d.ItemName == name.text).ItemID;

        Click(Wheel + "right/equipbtn");
        Assert.Equal(id, ES3.Load<int>("Skill1"));
        Assert.Equal(39 + id, SkillManager.CurSkill1Id);
        Assert.Equal($"prefab_skill_{id:00}_2", PrefabName(Skills.Skill1));
        // The landed slot is redrawn with another skill, never the equipped one.
        Assert.DoesNotContain(id - 1, ES3.Load<int[]>("SkillList"));
        EngineLoop.Step(30);
        Assert.Equal(SkillManager.GetSkillListData(39 + id).ItemName, GameObject.Find(Wheel + "right/equipedskill/name").GetComponent<Text>().text);
        // A reroll of all six slots (after its rewarded video) never offers the equipped skill.
        for (int i = 0; i < 20; i++)
        {
            Click(Wheel + "right/refreshbtn");
            Assert.DoesNotContain(id - 1, ES3.Load<int[]>("SkillList"));
        }

        Click(Wheel + "top/backbtn");
        EngineLoop.Step(5);
        Assert.Null(View("prefab_ui_luckywheelpanel"));
        NextLevel();
        Assert.Equal(39 + id, SkillManager.CurSkill1Id);
        Assert.Equal($"prefab_skill_{id:00}_2", PrefabName(Skills.Skill1));
        AssertNoErrors();
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MoreMountains.InventoryEngine;
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>A run of scene_game as the mode screen starts one, and what the combat tests reach in it.</summary>
public abstract class CombatTest : GameTest
{
    protected const string Hud = "UIRoot/CanvasRoot/prefab_ui_gamepanel/";

    protected static TilemapManager Map => TilemapManager.Instance;
    protected static Character Player => LevelManager.Instance.Player;
    protected static Inventory Main => Player.CharacterInventory.MainInventory;

    protected static void Seconds(float seconds) => EngineLoop.Step(Mathf.CeilToInt(seconds / EngineLoop.FrameTime));

    /// <summary>An enemy of the level's kind placed as a battle room places one (no spawn effect),
    /// once its Start has run.</summary>
    protected static Character SpawnEnemy(int kind, Vector3 at, bool elite = false)
    {
        Map.GenerateEnemy(at, kind, elite, false);
        var enemy = EnemyManager.Get().EnemyList.Last();
        EngineLoop.Step();
        return enemy;
    }

    /// <summary>A boss (or any character prefab) placed as a dying enemy places its child.</summary>
    protected static Character Spawn(Character prefab, Vector3 at)
    {
        Map.GenerateEnemy(at, prefab);
        var character = EnemyManager.Get().EnemyList.Last();
        EngineLoop.Step();
        return character;
    }

    /// <summary>The engine raising a trigger handler of target for other's collider (it raises none itself).</summary>
    protected static void Touch(Component target, Component other, string handler = "OnTriggerEnter2D") =>
        target.GetType().GetMethod(handler, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
            .Invoke(target, new object[] { other.GetComponent<Collider2D>() });

    protected static T Field<T>(object target, string name) =>
        (T)target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.FlattenHierarchy).GetValue(target);

    /// <summary>Records the game and engine events raised while it listens.</summary>
    protected sealed class Events : MMEventListener<MMGameEvent>, MMEventListener<TopDownEngineEvent>, IDisposable
    {
        public readonly List<string> Raised = new List<string>();
        public Events()
        {
            this.MMEventStartListening<MMGameEvent>();
            this.MMEventStartListening<TopDownEngineEvent>();
        }
        public void OnMMEvent(MMGameEvent e) => Raised.Add(e.EventName);
        public void OnMMEvent(TopDownEngineEvent e) => Raised.Add(e.EventType.ToString());
        public void Dispose()
        {
            this.MMEventStopListening<MMGameEvent>();
            this.MMEventStopListening<TopDownEngineEvent>();
        }
    }
}

public class DamageAndLootTests : CombatTest
{
    static GameObject Slime => Map.EnemyPrefabs[0].gameObject;
    static Vector3 Aside => Player.transform.position + new Vector3(20, 0);

    static void Hit(Health health, int damage, bool melee = false, bool spike = false) =>
        health.Damage(damage, Slime, 0f, 0f, false, false, melee, false, spike);

    [Fact]
    public void HitsCostThePlayerTwoOrFourAndArmourTakesAWholeHit()
    {
        StartRun(() =>
        {
            ES3.Save("CurrentHealth", 10); ES3.Save("MaximumHealth", 10);
            ES3.Save("CurrentArmor", 1); ES3.Save("MaximumArmor", 1);
        });
        var health = Player.Health;

        // The armour point takes the whole hit, then three seconds of invulnerability let hits by,
        // also when the hit brings a shorter invulnerability of its own.
        health.Damage(30, Slime, 0f, 0.5f, false, false, false);
        Assert.Equal((10, 0), (health.CurrentHealth, health.CurrentArmor));
        Seconds(1f);
        Hit(health, 30);
        Assert.Equal(10, health.CurrentHealth);
        Seconds(2.1f);

        // Every hit costs 2 whatever its size, 4 while the player is vulnerable.
        Hit(health, 30);
        Assert.Equal(8, health.CurrentHealth);
        health.Vulnerable = true;
        Hit(health, 1);
        Assert.Equal(4, health.CurrentHealth);
        health.Vulnerable = false;

        // A hit's own invulnerability, a skill's and the melee shield let hits by.
        health.Damage(1, Slime, 0f, 1f, false, false, false);
        Hit(health, 1);
        Assert.Equal(2, health.CurrentHealth);
        Seconds(1.1f);
        health.ForceInvulnerable = true;
        Hit(health, 1);
        health.ForceInvulnerable = false;
        health.IngoreMeleeAttack = true;
        Hit(health, 1, melee: true);
        Assert.Equal(2, health.CurrentHealth);
    }

    [Fact]
    public void ThePlayerStartsFromTheCharacterAndCarriesHealthToTheNextLevel()
    {
        StartRun(() => { ES3.Save("ExtraHealth", 2); ES3.Save("ExtraArmor", 1); });
        var prefab = Resources.Load<Character>("Characters/prefab_player_1_0").GetComponent<Health>();
        int maxHp = ((CharacterData)Player.Data).MaxHp;
        var health = Player.Health;
        Assert.Equal((prefab.InitialHealth + 4 + maxHp, prefab.MaximumHealth + 4 + maxHp, prefab.InitialArmor + 1),
            (health.CurrentHealth, health.MaximumHealth, health.CurrentArmor));

        // Hit, then on to the next level: its player starts as this one ended.
        Hit(health, 1);
        var left = (health.CurrentHealth, health.MaximumHealth, health.CurrentArmor);
        MMGameEvent.Trigger("Save");
        Singleton<UINotify>.Get().SendNotification(UIEvent.CloseView);
        LoadScene("scene_game");
        Assert.Equal(2, Map.CurrentLevel);
        Assert.Equal(left, (Player.Health.CurrentHealth, Player.Health.MaximumHealth, Player.Health.CurrentArmor));
    }

    [Fact]
    public void ThePlayersDeathRaisesPlayerDeathAndOffersARespawn()
    {
        StartRun(() =>
        {
            ES3.Save("CurrentHealth", 2); ES3.Save("MaximumHealth", 6);
            ES3.Save("CurrentArmor", 0); ES3.Save("MaximumArmor", 0);
            ES3.Save("SpaceEssence", 600);
        });
        using var events = new Events();
        Hit(Player.Health, 1);
        Assert.Equal(new[] { "PlayerDeath" }, events.Raised);
        Assert.Equal(CharacterStates.CharacterConditions.Dead, Player.ConditionState.CurrentState);
        Assert.True(GameManager.IsDying);

        // After the death camera, the respawn screen; 500 space essence bring the player back whole.
        const string Respawn = "UIRoot/CanvasRoot/prefab_ui_respawnpanel/root/";
        Assert.True(EngineLoop.StepUntil(() => View("prefab_ui_respawnpanel") != null, 100));
        Assert.False(Player.gameObject.activeSelf);
        Assert.Equal("600", GameObject.Find(Respawn + "topright/coin/coinvalue").GetComponent<Text>().text);
        Click(Respawn + "bottom/respawnbtn");
        Assert.True(EngineLoop.StepUntil(() => View("prefab_ui_respawnpanel") == null, 100));
        Assert.Equal(100, ES3.Load<int>("SpaceEssence"));
        Assert.True(Player.gameObject.activeSelf);
        Assert.False(GameManager.IsDying);
        Assert.Equal(CharacterStates.CharacterConditions.Normal, Player.ConditionState.CurrentState);
        Assert.Equal(6, Player.Health.CurrentHealth);
        Assert.True(Player.Health.Invulnerable);
        Seconds(2.1f);
        Assert.False(Player.Health.Invulnerable);
    }

    [Fact]
    public void EnemiesTakeTheirDamageSpikesKillThemAndTakeAHundredFromABoss()
    {
        StartRun();
        using var events = new Events();
        var enemy = SpawnEnemy(0, Aside);
        Hit(enemy.Health, 3);
        Assert.Equal(enemy.Health.MaximumHealth - 3, enemy.Health.CurrentHealth);
        Assert.Contains(GameObject.Find("Fx").transform.Cast<Transform>(), t => t.name == "fx_damagenumber" && t.gameObject.activeSelf);
        Assert.Empty(events.Raised);

        Hit(enemy.Health, 1, spike: true);
        Assert.Equal(0, enemy.Health.CurrentHealth);
        Assert.Equal(new[] { "EnemyDeath" }, events.Raised);

        var boss = Spawn(Map.BossPrefabs[0], Aside);
        Hit(boss.Health, 1, spike: true);
        Assert.Equal(boss.Health.MaximumHealth - 100, boss.Health.CurrentHealth);
    }

    [Fact]
    public void EnemyHealthGrowsWithTheLevelTheWorldAndTheDifficulty()
    {
        // World 2, level 2: the fifth level, 4 x 12% and the world's 30% over the base 10.
        StartRun(() => { ES3.Save("CurrentWorld", 2); ES3.Save("CurrentLevel", 2); });
        Assert.Equal(5, Map.CurrentTotalLevel);
        var easy = SpawnEnemy(0, Aside).Health;
        Assert.Equal((18, 18), (easy.CurrentHealth, easy.MaximumHealth));
        Assert.Equal(300, Spawn(Map.BossPrefabs[0], Aside).Health.CurrentHealth);

        // The hard mode doubles them, an elite has four times as much; a boss ignores the level.
        GameManager.Instance.GameDifficulty = GameDifficulty.GameDifficulty_Hard;
        Assert.Equal(36, SpawnEnemy(0, Aside).Health.CurrentHealth);
        Assert.Equal(144, SpawnEnemy(0, Aside, elite: true).Health.MaximumHealth);
        Assert.Equal(600, Spawn(Map.BossPrefabs[0], Aside).Health.CurrentHealth);
    }

    [Fact]
    public void AKilledEnemyLeavesItsCoinsInTheFewestPiecesAndRollsItsLoot()
    {
        StartRun();
        using var events = new Events();
        // With the hunting artifact a quarter of the kills add 30 coins to the 0 to 2; the coins
        // come in the fewest pieces of 16, 9, 4 and 1.
        Player.CharacterArtifact.ExtraCoin = true;
        Player.CharacterArtifact.ExtraCoinCount = 30;
        var pieces = new Dictionary<int, int[]>
        {
            [0] = new int[0], [1] = new[] { 1 }, [2] = new[] { 1, 1 },
            [30] = new[] { 16, 9, 4, 1 }, [31] = new[] { 16, 9, 4, 1, 1 }, [32] = new[] { 16, 16 },
        };
        var pool = LevelManager.Instance.GamePool.transform;
        List<ItemPicker> Coins() => pool.GetComponentsInChildren<Coin>().Select(c => c.GetComponent<ItemPicker>()).ToList();
        var totals = new List<int>();
        for (int kill = 0; kill < 12; kill++)
        {
            var before = Coins();
            var enemy = SpawnEnemy(kill % 28, Aside);
            enemy.Health.Kill(Player.gameObject);
            var dropped = Coins().Except(before).Select(c => c.Quantity).OrderByDescending(q => q).ToArray();
            totals.Add(dropped.Sum());
            Assert.Equal(pieces[dropped.Sum()], dropped);
            Assert.DoesNotContain(enemy, EnemyManager.Get().EnemyList);
            Assert.Contains(enemy.Data.ID, ES3.Load<int[]>("EnemyWikiList"));
        }
        Assert.Equal(12, events.Raised.Count(e => e == "EnemyDeath"));
        Assert.Contains(totals, t => t >= 30);
        Assert.Contains(totals, t => t <= 2);

        // The loot roll: the first item whose chance is above the roll drops where the enemy fell.
        var aid = Resources.Load<GameObject>("Level/prefab_aid_1");
        foreach (var chance in new[] { 1f, 0f })
        {
            var enemy = SpawnEnemy(0, Aside + Vector3.up * 10 * chance);
            enemy.Health.Loot = new[] { aid };
            enemy.Health.LootDropRatio = new[] { chance };
            enemy.Health.Kill(Player.gameObject);
            Assert.Equal(chance > 0, pool.GetComponentsInChildren<Aid>().Any(a => a.transform.position == enemy.transform.position));
        }
    }

    [Fact]
    public void PickupsHealArmourRefillAndPayWhenTouched()
    {
        StartRun(() =>
        {
            ES3.Save("CurrentHealth", 4); ES3.Save("MaximumHealth", 10);
            ES3.Save("CurrentArmor", 0); ES3.Save("MaximumArmor", 0);
        });
        var health = Player.Health;
        T Drop<T>(string prefab, float distance) where T : Component
        {
            var pickup = LevelManager.Instance.GamePool.Spawn(Resources.Load<GameObject>("Level/" + prefab),
                Player.transform.position + Vector3.right * distance, Quaternion.identity);
            EngineLoop.Step();
            return pickup.GetComponent<T>();
        }

        // An aid kit near a hurt player flies to them and heals, up to the maximum.
        var kit = Drop<Aid>("prefab_aid_1", 3);
        Assert.True(EngineLoop.StepUntil(() => !kit.gameObject.activeSelf, 100));
        Assert.Equal(8, health.CurrentHealth);
        Touch(Drop<Aid>("prefab_aid_2", 8), Player);
        Assert.Equal(10, health.CurrentHealth);
        // At full health one stays where it lies, even touched.
        var spare = Drop<Aid>("prefab_aid_1", 3);
        EngineLoop.Step(50);
        Touch(spare, Player);
        Assert.True(spare.gameObject.activeSelf);

        var armour = Drop<Armor>("prefab_armor", 8);
        Touch(armour, Player);
        Assert.Equal((10, 1), (health.CurrentHealth, health.CurrentArmor));
        Assert.False(armour.gameObject.activeSelf);

        // The small ammo pack puts 12% of the magazine back and hides the empty-magazine mark.
        var weapon = Player.CharacterHandleWeapon;
        weapon.CurrentWeapon.WeaponAmmo.CurrentAmmoAvailable = 0;
        weapon.NoAmmo.SetActive(true);
        Touch(Drop<Ammo>("prefab_ammo_2", 8), Player);
        Assert.Equal(8, weapon.CurrentWeapon.WeaponAmmo.CurrentAmmoAvailable);
        Assert.False(weapon.NoAmmo.activeSelf);

        Touch(Drop<Coin>("prefab_coin_4", 8), Player);
        Assert.Equal(16, Main.GetQuantity("coin"));
        Assert.Equal("16", GameObject.Find(Hud + "topright/coin/coinvalue").GetComponent<Text>().text);
    }

    [Fact]
    public void InventoryItemsHealArmourAndOpenForTheirOwner()
    {
        StartRun(() =>
        {
            ES3.Save("CurrentHealth", 4); ES3.Save("MaximumHealth", 10);
            ES3.Save("CurrentArmor", 0); ES3.Save("MaximumArmor", 0);
        });
        var medkit = ScriptableObject.CreateInstance<InventoryEngineHealth>();
        medkit.ItemID = "medkit";
        medkit.HealthBonus = 3;
        var plate = ScriptableObject.CreateInstance<InventoryEngineArmor>();
        plate.ItemID = "plate";
        plate.ArmorBonus = 2;
        Main.AddItem(medkit, 1);
        Main.AddItem(plate, 1);
        Main.AddItem("key", 1);

        Assert.True(Main.UseItem("medkit", 1));
        Assert.Equal((7, 0), (Player.Health.CurrentHealth, Player.Health.CurrentArmor));
        Assert.True(Main.UseItem("plate", 1));
        Assert.Equal((7, 2), (Player.Health.CurrentHealth, Player.Health.CurrentArmor));
        Assert.True(Main.UseItem("key", 1));
        Assert.Equal(0, Main.GetQuantity("key") + Main.GetQuantity("medkit") + Main.GetQuantity("plate"));

        // In an inventory nobody owns, an item does nothing and stays.
        var stash = new GameObject("Stash").AddComponent<Inventory>();
        medkit.TargetInventoryName = "Stash";
        stash.AddItem(medkit, 1);
        Assert.False(stash.UseItem("medkit", 1));
        Assert.Equal(1, stash.GetQuantity("medkit"));
        Assert.Equal(7, Player.Health.CurrentHealth);
    }

    /// <summary>The player walks into the chest and presses the pick-up button.</summary>
    static void Open(KeyOperatedChest chest)
    {
        Touch(chest, Player);
        Click(Hud + "bottomright/pickup");
        EngineLoop.Step();
    }

    static T Place<T>(GameObject prefab) where T : Component
    {
        var chest = UnityEngine.Object.Instantiate(prefab, Player.transform.position + Vector3.right * 2, Quaternion.identity);
        EngineLoop.Step();
        return chest.GetComponent<T>();
    }

    [Fact]
    public void AChestWithoutAKeyOffersAFreeKeyAndAKeyOpensIt()
    {
        StartRun();
        var chest = Place<KeyOperatedCoinChest>(Map.CoinChest);

        // No key: the free-key screen, and the chest stays shut.
        const string FreeKey = "UIRoot/CanvasRoot/prefab_ui_freekeypanel/root/";
        Open(chest);
        Assert.NotNull(View("prefab_ui_freekeypanel"));
        Assert.False(chest.isOpened);
        Assert.True(InputManager.InputBlock);
        // Its video gives a key.
        Click(FreeKey + "adbtn");
        Assert.Equal(1, Main.GetQuantity("key"));
        Click(FreeKey + "cancelbtn");
        Assert.True(EngineLoop.StepUntil(() => View("prefab_ui_freekeypanel") == null, 100));
        Assert.False(InputManager.InputBlock);

        // The key opens the chest and is used up; out come 50 to 160 coins, those near fly to the player.
        Assert.Empty(chest.coinroot.GetComponentsInChildren<Coin>(true));
        Open(chest);
        Assert.True(chest.isOpened);
        Assert.False(chest.GetComponent<Collider2D>().enabled);
        Assert.Equal(0, Main.GetQuantity("key"));
        Assert.Null(View("prefab_ui_freekeypanel"));
        Assert.InRange(chest.coinroot.GetComponentsInChildren<Coin>(true).Sum(c => c.GetComponent<ItemPicker>().Quantity), 50, 160);
        Assert.True(EngineLoop.StepUntil(() => Main.GetQuantity("coin") > 0, 100));
    }

    [Fact]
    public void TheArtifactChestGivesAnArtifactNotOwnedYetAndStaysEmptyOnceAllAre()
    {
        StartRun();
        var owned = ArtifactManager.Get().Content;
        var artifacts = ArtifactObserver.ArtifactsList;
        var unlocked = Enumerable.Range(0, 111).Where(i => artifacts[i].UnlockedStatus)
            .Select(i => artifacts[111 * (ArtifactObserver.ArtifactLv[i] - 1) + i].data).ToList();
        // All but one of the unlocked artifacts owned: the chest holds that one.
        var missing = unlocked[40];
        owned.AddRange(unlocked.Where(a => a != missing));
        Main.AddItem("key", 2);
        var chest = Place<KeyOperatedArtifactChest>(Map.ArtifactChest);
        Open(chest);
        Assert.Equal(missing.Icon, chest.sprite.sprite);
        // The opening animation ends: the artifact drifts to the player and is theirs.
        chest.OnChestOpened();
        Assert.True(EngineLoop.StepUntil(() => chest.isDisable, 100));
        Assert.Same(missing, owned.Last());
        Assert.Contains(missing.ItemID, ArtifactObserver.artifactWikiList);

        // With every one owned the next chest opens empty (it drew for ever before).
        int count = owned.Count;
        var empty = Place<KeyOperatedArtifactChest>(Map.ArtifactChest);
        Open(empty);
        Assert.True(empty.isOpened);
        empty.OnChestOpened();
        Assert.True(EngineLoop.StepUntil(() => empty.isDisable, 100));
        Assert.Equal(count, owned.Count);
    }

    [Fact]
    public void TheWeaponChestPutsOutItsWeaponForThePickUpButton()
    {
        StartRun();
        var root = new GameObject("ChestRoot").transform;
        Map.GenerateWeaponChest(Player.transform.position + Vector3.right * 2, root);
        EngineLoop.Step();
        var chest = root.GetComponentInChildren<KeyOperatedWeaponChest>();
        var shown = chest.sprite.sprite;
        Main.AddItem("key", 1);
        Open(chest);
        Assert.False(chest.sprite.enabled);
        var weapon = UnityEngine.Object.FindObjectsOfType<PickableWeapon>().Single();
        var item = (InventoryWeapon)weapon.GetComponent<ItemPicker>().Item;
        Assert.Equal(shown.name, item.Icon.name);
        Assert.Equal(chest.transform.position + Vector3.up * 2, weapon.transform.position);

        // Standing on it, the pick-up button takes it into the weapon inventory.
        var weapons = Player.CharacterInventory.WeaponInventory;
        Touch(weapon, Player);
        Click(Hud + "bottomright/pickup");
        Assert.Contains(weapons.Content, w => w != null && w.ItemID == item.ItemID);
        Assert.False(weapon.gameObject.activeSelf);

        // Not once the player has walked off it.
        var laser = UnityEngine.Object.Instantiate(WeaponManager.GetWeaponData(41).Prefab, Player.transform.position, Quaternion.identity);
        EngineLoop.Step();
        Touch(laser.GetComponent<PickableWeapon>(), Player);
        Touch(laser.GetComponent<PickableWeapon>(), Player, "OnTriggerExit2D");
        MMGameEvent.Trigger("PickUp");
        Assert.True(laser.activeSelf);
        Assert.DoesNotContain(weapons.Content, w => w != null && w.ItemID == "weapon_41");
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using MoreMountains.InventoryEngine;
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using UnityEngine;
using Xunit;

public class ArtifactDebuffFxTests : GameTest
{
    static Character Player => LevelManager.Instance.Player;
    static CharacterArtifact Artifacts => Player.CharacterArtifact;
    static Health Health => Player.Health;
    static Weapon Gun => Player.CharacterHandleWeapon.CurrentWeapon;
    static ArtifactManager Manager => ArtifactManager.Get();
    static ArtifactData Data(int itemId) => ArtifactObserver.ArtifactsList[itemId - 1].data;
    static void During(float seconds) => EngineLoop.Step(Mathf.RoundToInt(seconds / EngineLoop.FrameTime));

    /// <summary>An artifact prefab as the editor holds it: an inactive template the pickup clones.</summary>
    static T Template<T>(Action<T> set) where T : Artifact
    {
        var holder = new GameObject("prefabs");
        holder.SetActive(false);
        var go = new GameObject(typeof(T).Name);
        go.transform.SetParent(holder.transform);
        var artifact = go.AddComponent<T>();
        set(artifact);
        return artifact;
    }

    /// <summary>Picks an artifact up as the chests and reward screens do: recorded, then applied,
    /// while the HUD shows its card with the game paused.</summary>
    static void PickUp(ArtifactData data)
    {
        MMArtifactEvent.Trigger(MMArtifactEventType.Use, data);
        data.Pick();
        Assert.Equal(0f, Time.timeScale);
        Assert.True(EngineLoop.StepUntil(() => Time.timeScale == 1f, 300));
    }

    static ArtifactData NewData(Artifact usable)
    {
        var data = ScriptableObject.CreateInstance<ArtifactData>();
        data.ItemID = 999;
        data.UsableArtifact = usable;
        return data;
    }

    /// <summary>The live effects of that prefab under the "Fx" root.</summary>
    static List<FxBase> Effects(string name) =>
        Singleton<FxManager>.Get().fxRoot.GetComponentsInChildren<FxBase>().Where(f => f.name == name).ToList();

    /// <summary>The player stands on (or leaves) the level's special terrain, as its controller reports it.</summary>
    static bool OnTerrain { set => ((TopDownController2D)Player.Controller).OverHole = value; }

    /// <summary>The terrain of a scene, as the level sets it up when the player spawns.</summary>
    static void Terrain(int scene)
    {
        TilemapManager.Instance.CurrentScene = scene - 1;
        Player.CharacterDebuff.InitializationSpecialTerrain();
    }

    [Fact]
    public void SavedArtifactsAreRebuiltWithTheirStatsSummed()
    {
        // Attack +10% and +5%, movement +10%, max health +1 and armour +1, saved by the last level
        // with the health and armour they had left.
        StartRun(seed: 7, save: () =>
        {
            ES3.Save("ArtifactList", new[] { 1, 4, 2, 86, 98 });
            ES3.Save("CurrentHealth", 5);
            ES3.Save("MaximumHealth", 7);
            ES3.Save("CurrentArmor", 1);
        });

        Assert.Equal(new[] { 1, 4, 2, 86, 98 }, Manager.Content.Select(d => d.ItemID));
        Assert.Equal(5, Artifacts.Artifacts.Count);
        Assert.Equal(0.15f, Artifacts.Damage, 4);
        Assert.All(Artifacts.DamageList, d => Assert.Equal(0.15f, d, 4));
        Assert.All(Artifacts.MovementSpeedList, d => Assert.Equal(0.1f, d, 4));
        Assert.Equal(Mathf.RoundToInt(Gun.OriginalDamageCaused * 1.15f), Gun.DamageCaused);
        // Restoring does not grant the one-off gains again.
        Assert.Equal((5, 7, 1), (Health.CurrentHealth, Health.MaximumHealth, Health.CurrentArmor));

        // The level's "Save" keeps the list, and the next level rebuilds the same sums once.
        NextLevel();
        Assert.Equal(new[] { 1, 4, 2, 86, 98 }, ES3.Load<int[]>("ArtifactList"));
        Assert.Equal(5, Manager.Content.Count);
        Assert.All(Artifacts.DamageList, d => Assert.Equal(0.15f, d, 4));
        AssertNoErrors();
    }

    [Fact]
    public void APickedArtifactTakesEffectAndIsRecorded()
    {
        StartRun(seed: 7);
        int maxHealth = Health.MaximumHealth, health = Health.CurrentHealth, armor = Health.CurrentArmor;
        var coins = Player.CharacterInventory.MainInventory;

        PickUp(Data(86));
        PickUp(Data(98));
        PickUp(Data(52));
        Assert.Equal((maxHealth + 1, health + 1), (Health.MaximumHealth, Health.CurrentHealth));
        Assert.Equal(armor + 1, Health.CurrentArmor);
        Assert.All(Artifacts.CriticalRateList, c => Assert.Equal(0.03f, c, 4));
        Assert.Equal(5 + Artifacts.CriticalRateList[(int)Gun.WeaponType] * 100f, Gun.CriticalRate, 3);   // on pistol I's own 5

        // A consumable pays out at once but is not kept for the next level.
        PickUp(Data(66));
        Assert.Equal(50, coins.GetQuantity("coin"));
        Assert.Equal(new[] { 86, 98, 52 }, Manager.Content.Select(d => d.ItemID));
        MMGameEvent.Trigger("Save");
        Assert.Equal(new[] { 86, 98, 52 }, ES3.Load<int[]>("ArtifactList"));
        AssertNoErrors();
    }

    [Fact]
    public void TriggerArtifactsActOnHitAndOnRoomClear()
    {
        StartRun(seed: 7);
        var artifact = Template<TriggerArtifact>(a =>
        {
            a.OnHitAddDamage = true;
            a.OnHitAddDamageRatio = 0.5f;
            a.OnHitFillAmmo = true;
            a.OnHitFillAmmoRatio = 1f;
            a.OnClearRoomFillAmmo = true;
            a.OnClearRoomFillAmmoRatio = 1f;
            a.ReactiveArmor = true;
            a.ReactiveArmorBulletCount = 6;
            a.ReactiveArmorDamage = 3;
            a.ReactiveArmorFx = Resources.Load<GameObject>("Fx/fx_projectile");
            a.CapsuleShield = true;
            a.CapsuleShieldTime = 2;
            a.CapsuleShieldCdTime = 3;
            a.CapsuleShieldFx = Resources.Load<GameObject>("Fx/fx_follow");
        });
        PickUp(NewData(artifact));
        Health.CurrentHealth = 6;
        Health.CurrentArmor = 0;
        Gun.WeaponAmmo.CurrentAmmoAvailable = 0;

        // A hit: damage bonus for the room, a full magazine, six bullets around, and a shield.
        Health.Damage(2, null, 0f, 0f, false, false, false);
        Assert.Equal(0.5f, Player.CharacterHandleWeapon.DamageCausedRatio);
        Assert.Equal(Gun.WeaponAmmo.MaxAmmo, Gun.WeaponAmmo.CurrentAmmoAvailable);
        var bullets = Singleton<FxManager>.Get().fxRoot.GetComponentsInChildren<FxProjectile>();
        Assert.Equal(6, bullets.Length);
        Assert.All(bullets, b => Assert.Equal(3, b.GetComponent<DamageOnTouch>().DamageCaused));
        Assert.True(Health.Invulnerable);
        During(2.1f);
        Assert.False(Health.Invulnerable);
        // The shield's cooldown: a hit now is taken without it.
        Health.Damage(2, null, 0f, 0f, false, false, false);
        EngineLoop.Step();
        Assert.False(Health.Invulnerable);
        Assert.Equal(2, Health.CurrentHealth);

        // Clearing the room ends the bonus and refills the magazine.
        Gun.WeaponAmmo.CurrentAmmoAvailable = 0;
        LevelManager.Instance.SpawnNormalRoomReward(Player.transform.position);
        Assert.Equal(0f, Player.CharacterHandleWeapon.DamageCausedRatio);
        Assert.Equal(Gun.WeaponAmmo.MaxAmmo, Gun.WeaponAmmo.CurrentAmmoAvailable);
        AssertNoErrors();
    }

    [Fact]
    public void TerrainSlowsOrBurnsAndAnArtifactDelaysTheSlow()
    {
        StartRun(seed: 7);
        var movement = Player.CharacterMovement;

        // Scene 1 is mud: 40% slower on it and for a second after leaving it, with its effect.
        Terrain(1);
        OnTerrain = true;
        EngineLoop.Step(50);
        Assert.Equal(0.6f, movement.MovementSpeedRatio, 3);
        Assert.Single(Effects("fx_terrain"));
        OnTerrain = false;
        During(0.9f);
        Assert.Equal(0.6f, movement.MovementSpeedRatio, 3);
        During(0.2f);
        Assert.Equal(1f, movement.MovementSpeedRatio, 3);
        Assert.Empty(Effects("fx_terrain"));

        // Scene 3 is fire: 2 damage a quarter second after stepping on.
        Terrain(3);
        Health.CurrentHealth = 6;
        Health.CurrentArmor = 0;
        OnTerrain = true;
        During(0.2f);
        Assert.Equal(6, Health.CurrentHealth);
        During(0.1f);
        Assert.Equal(4, Health.CurrentHealth);
        OnTerrain = false;
        During(2.1f);

        // An artifact's one second of slow immunity holds the mud off for that long, each time the
        // player steps on it.
        PickUp(NewData(Template<PassiveArtifact>(a =>
        {
            a.IgnoreSlowDown = true;
            a.IgnoreSlowDownTime = 1f;
        })));
        Terrain(1);
        EngineLoop.Step();
        OnTerrain = true;
        During(0.9f);
        Assert.Equal(1f, movement.MovementSpeedRatio, 3);
        During(0.2f);
        Assert.Equal(0.6f, movement.MovementSpeedRatio, 3);
        OnTerrain = false;
        During(1.1f);
        Assert.Equal(1f, movement.MovementSpeedRatio, 3);
        OnTerrain = true;
        During(0.5f);
        Assert.Equal(1f, movement.MovementSpeedRatio, 3);
        AssertNoErrors();
    }

    [Fact]
    public void EffectsArePooledAndReused()
    {
        StartRun(seed: 7);
        var fx = Singleton<FxManager>.Get();
        var smoke = Resources.Load<GameObject>("Fx/fx_smoke");

        var a = fx.SpawnFx(smoke, Vector3.one);
        var b = fx.SpawnFx(smoke, Vector3.zero);
        Assert.NotSame(a, b);
        Assert.Equal(Vector3.one, a.transform.position);
        Assert.Same(fx.fxRoot, a.transform.parent);
        Assert.True(a.gameObject.activeSelf);

        // After its 0.5 s life each goes back to the pool.
        During(0.6f);
        Assert.False(a.gameObject.activeSelf);
        Assert.False(b.gameObject.activeSelf);
        Assert.Empty(Effects("fx_smoke"));

        // The next spawns take them out again, by prefab or by name, where they are asked for.
        var c = fx.SpawnFx(smoke, Vector3.right);
        var d = fx.SpawnFx("fx_smoke", Vector3.up);
        Assert.Equal(new HashSet<FxBase> { a, b }, new HashSet<FxBase> { c, d });
        Assert.Equal((Vector3.right, Vector3.up), (c.transform.position, d.transform.position));
        Assert.All(new[] { c, d }, f => Assert.True(f.gameObject.activeSelf && f.transform.parent == fx.fxRoot && f.name == "fx_smoke"));
        // A third one while both are out is a new instance.
        Assert.DoesNotContain(fx.SpawnFx("fx_smoke", Vector3.zero), new[] { a, b });
        AssertNoErrors();
    }

    [Fact]
    public void EveryEffectTakesWhatItsCallersPass()
    {
        StartRun(seed: 7);
        var player = Player;
        var weapon = ScriptableObject.CreateInstance<InventoryWeapon>();
        weapon.EquippableWeapon = Resources.Load<GameObject>("Characters/prefab_player_1_0").transform.Find("weapon").GetComponent<Weapon>();
        var launchers = Enumerable.Range(0, 4).Select(i => new GameObject("launcher" + i).transform).ToArray();
        var end = new GameObject("laserend").transform;
        end.position = player.transform.position + Vector3.right * 5;
        var projectile = new object[] { player.transform.position, Vector3.zero, Vector3.one, 5, 0f, player };
        var callers = new Dictionary<string, object[]>
        {
            ["fx_smoke"] = new object[] { player.transform.position },
            ["fx_follow"] = new object[] { player.transform },
            ["fx_freeze"] = new object[] { player.transform },
            ["fx_terrain"] = new object[] { player.transform },
            ["fx_projectile"] = projectile,
            ["fx_strike"] = projectile,
            ["fx_bounce"] = projectile,
            ["fx_laser"] = projectile,
            ["fx_explosion"] = new object[] { player.transform.position, 8, 0f, player },
            ["fx_charge"] = new object[] { 5, player },
            ["fx_funnel"] = new object[] { weapon, player },
            ["fx_fire"] = new object[] { player.transform.position, player.gameObject, 0f, 0f },
            ["fx_blackdragonwave"] = new object[] { player.transform.position, 6, player },
            ["fx_blackdragonwavesmoke"] = new object[] { player.transform.position },
            ["fx_crystalwall"] = new object[] { player.transform.position, Vector3.zero, player },
            ["fx_dice"] = new object[] { player },
            ["fx_bladestorm"] = new object[] { player },
            ["fx_balllightning"] = new object[] { player },
            ["fx_surroundshield"] = new object[] { player.transform },
            ["fx_realsteel"] = new object[] { player },
            ["fx_replica"] = new object[] { player },
            ["fx_flamethrower"] = new object[] { player, player.CharacterHandleWeapon.CurrentWeapon.transform },
            ["fx_firerune"] = new object[] { player.transform.position, player },
            ["fx_icerune"] = new object[] { player.transform.position },
            ["fx_iceruneexplosion"] = new object[] { player.transform.position },
            ["fx_turret"] = new object[] { player.transform.position, player },
            ["fx_damagenumber"] = new object[] { 123, true, player.transform.position },
            ["fx_meteorite"] = new object[] { player },
            ["fx_charbelcher"] = new object[] { player, player.transform },
            ["fx_missile"] = new object[] { player.transform.position, Vector3.forward * 30 },
            ["fx_missilelauncher"] = new object[] { player.transform.position, launchers, true },
            ["fx_laserexplosion"] = new object[] { player.transform, end },
            ["fx_puppet"] = new object[] { player.transform.position },
            ["fx_stealth"] = new object[] { player.transform.position },
            ["fx_vine"] = new object[] { player.transform.position },
            ["fx_ui_gainsth"] = new object[] { GameObject.Find("UIRoot/CanvasRoot").transform, new Vector3(270, -240), new Vector3(900, 535), 20 },
        };
        var files = System.IO.Directory.GetFiles(System.IO.Path.Combine(Application.dataPath, "Resources/Fx"), "*.json")
            .Select(System.IO.Path.GetFileNameWithoutExtension);
        Assert.Equal(files.OrderBy(f => f), callers.Keys.OrderBy(f => f));

        var spawned = callers.ToDictionary(c => c.Key, c => Singleton<FxManager>.Get().SpawnFx(c.Key, c.Value));
        Assert.All(spawned.Values, f => Assert.True(f.gameObject.activeInHierarchy, f.name));
        // Those that hurt carry the caller's owner and damage.
        foreach (var name in new[] { "fx_projectile", "fx_strike", "fx_explosion", "fx_charge", "fx_blackdragonwave", "fx_meteorite" })
            Assert.Same(player, spawned[name].GetComponent<DamageOnTouch>().OwnerScript);
        Assert.Equal((5, 8, 5, 6), (spawned["fx_projectile"].GetComponent<DamageOnTouch>().DamageCaused, spawned["fx_explosion"].GetComponent<DamageOnTouch>().DamageCaused,
            spawned["fx_charge"].GetComponent<DamageOnTouch>().DamageCaused, spawned["fx_blackdragonwave"].GetComponent<DamageOnTouch>().DamageCaused));
        // Each plays out its life and, when it has one, goes back to the pool.
        During(10);
        Assert.All(spawned.Values.Where(f => f.lifeTime > 0), f => Assert.False(f.gameObject.activeSelf, f.name));
        AssertNoErrors();
    }
}

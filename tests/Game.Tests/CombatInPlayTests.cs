/*
 * Drives a started run through the HUD and checks weapons, ammo and damage in play. Shoot presses
 * and releases the on-screen shoot button on separate frames, as a touch would. Touch calls the
 * damage or pickup trigger directly, so no physics step is needed for a hit. Tests check game
 * state and the HUD text and icons together, since both follow the same weapon change.
 */
using System.Linq;
using MoreMountains.InventoryEngine;
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CombatInPlayTests : CombatTest
{
    /// <summary>
    /// HUD text at a path under the Hud prefix; a missing object or component throws at once.
    /// </summary>
    static string Text(string path) => GameObject.Find(Hud + path).GetComponent<Text>().text;
    /// <summary>
    /// Name of the sprite on a HUD image, which is how the tests tell weapons apart on screen.
    /// </summary>
    static string Icon(string path) => GameObject.Find(Hud + path).GetComponent<Image>().sprite.name;
    /// <summary>
    /// Read on every use, so it always gives the weapon held at that moment, even after a switch or
    /// pickup.
    /// </summary>
    static Weapon InHand => Player.CharacterHandleWeapon.CurrentWeapon;

    static void Shoot()
    {
        var shoot = GameObject.Find(Hud + "bottomright/shoot").GetComponent<NovaButton>();
        // Pointer data is passed as null because this button's handlers are called directly here.
        shoot.OnPointerDown(null);
        EngineLoop.Step();
        shoot.OnPointerUp(null);
        EngineLoop.Step();
    }

    [Fact]
    public void APistolShotMakesAPooledBulletThatTakesSixFromAnEnemy()
    {
        StartRun();
        // The run's first weapon, pistol I, is in hand and on the HUD.
        Assert.Equal(("Pistol", 6), (InHand.WeaponType.ToString(), InHand.DamageCaused));
        Assert.Equal("weapon_icon_01", Icon("bottomright/shoot/shootgunicon"));
        // Placed 20 units to the right of the player, so the bullet does not reach it before Touch
        // is called.
        var enemy = SpawnEnemy(0, Player.transform.position + new Vector3(20, 0));
        int health = enemy.Health.CurrentHealth;

        Shoot();
        // One round spent from a 60-round magazine: 60 - 1 gives 59/60.
        Assert.Equal("59/60", Text("bottomright/ammo/ammovalue"));
        // Single also checks that exactly one projectile came out of the level's pool.
        var bullet = LevelManager.Instance.GamePool.GetComponentsInChildren<Projectile>().Single();
        Assert.Equal(InHand.transform.right, bullet.Direction);
        var touch = bullet.GetComponent<DamageOnTouch>();
        // The bullet inherits the pistol's damage of 6 and carries the player as owner, so the hit
        // is credited to the player.
        Assert.Equal((6, 5f, 2f, Player.gameObject), (touch.DamageCaused, touch.CriticalRate, touch.ExtraKnockbackForce, touch.Owner));
        Touch(touch, enemy);
        Assert.Equal(health - 6, enemy.Health.CurrentHealth);
        // On a hit the bullet is deactivated rather than destroyed, so the pool can reuse it.
        Assert.False(bullet.gameObject.activeSelf);
        AssertNoErrors();
    }

    [Fact]
    public void TheSwitchButtonSwapsTheTwoWeaponsAndAPickedOneTakesTheHand()
    {
        StartRun();
        // Before any switch the second slot shows the grenade gun icon and its full 30 rounds.
        Assert.Equal(("weapon_icon_31", "30"), (Icon("bottomright/secgun/secgunicon"), Text("bottomright/secgun/secgunammovalue")));
        Shoot();

        // The grenade gun comes out, the pistol goes on the button with its rounds left.
        Click(Hud + "bottomright/secgun");
        EngineLoop.Step();
        Assert.Equal(InventoryWeapon.WeaponTypes.GrenadeGun, InHand.WeaponType);
        // Slot index 1 is now active; the pistol stays in slot 0.
        Assert.Equal(1, Player.CharacterInventory.weaponIndex);
        Assert.Equal(("weapon_icon_31", "30/30"), (Icon("bottomright/shoot/shootgunicon"), Text("bottomright/ammo/ammovalue")));
        // The pistol keeps the 59 rounds left from the shot above, which the button now shows.
        Assert.Equal(("weapon_icon_01", "59"), (Icon("bottomright/secgun/secgunicon"), Text("bottomright/secgun/secgunammovalue")));
        Click(Hud + "bottomright/secgun");
        EngineLoop.Step();
        Assert.Equal(("Pistol", 59), (InHand.WeaponType.ToString(), InHand.WeaponAmmo.CurrentAmmoAvailable));

        // A machine gun picked up replaces the pistol in its slot and in hand.
        var pickup = Object.Instantiate(WeaponManager.GetWeaponData(11).Prefab, Player.transform.position, Quaternion.identity);
        EngineLoop.Step();
        // Standing on the pickup only offers it; the pickup button click is what takes it.
        Touch(pickup.GetComponent<PickableWeapon>(), Player);
        Click(Hud + "bottomright/pickup");
        // The picked weapon's trigger goes away (the engine raises the exit): the shoot button is back.
        Touch(pickup.GetComponent<PickableWeapon>(), Player, "OnTriggerExit2D");
        // The machine gun took slot 0, where the pistol was, and the grenade gun stays in slot 1.
        Assert.Equal(new[] { "weapon_11", "weapon_31" }, Player.CharacterInventory.WeaponInventory.Content.Select(w => w.ItemID));
        Assert.Equal(InventoryWeapon.WeaponTypes.MachineGun, InHand.WeaponType);
        Assert.Equal("weapon_icon_11", Icon("bottomright/shoot/shootgunicon"));
        AssertNoErrors();
    }

    [Fact]
    public void AMeleeWeaponInHandStrikesTheEnemyInFrontOnShootAndOnMelee()
    {
        StartRun();
        // PickWeapon puts weapon 51 straight into the hand without a pickup on the ground.
        Player.CharacterInventory.PickWeapon(WeaponManager.GetWeaponData(51));
        Assert.Equal(("Melee", 20), (InHand.WeaponType.ToString(), InHand.DamageCaused));
        // One enemy one unit ahead of the blade, the other four units behind it, to prove the
        // strike only reaches forward.
        var enemy = SpawnEnemy(0, InHand.transform.position + InHand.transform.right);
        var behind = SpawnEnemy(0, InHand.transform.position - InHand.transform.right * 4);
        // Health of 50 and no critical hits make the sums exact: 50 - 20 = 30 after the shot, 30 -
        // 20 = 10 after Melee.
        enemy.Health.CurrentHealth = 50;
        InHand.CriticalRate = 0;
        int hp = Player.Health.CurrentHealth;

        Shoot();
        Assert.Equal(30, enemy.Health.CurrentHealth);
        // Half a second passes between the two strikes before Melee is called.
        Seconds(0.5f);
        // Skill 9 strikes with the melee weapon in hand.
        Player.CharacterHandleWeapon.Melee();
        EngineLoop.Step();
        Assert.Equal(10, enemy.Health.CurrentHealth);
        // The enemy behind is still at full health and the player has lost nothing.
        Assert.Equal((behind.Health.MaximumHealth, hp), (behind.Health.CurrentHealth, Player.Health.CurrentHealth));
        AssertNoErrors();
    }

    [Fact]
    public void ATrapsAnEnemysAndABosssTouchTakeThePlayersArmourThenHealth()
    {
        StartRun();
        var health = Player.Health;
        int hp = health.CurrentHealth;
        // The run starts with one point of armour, which the first hit below uses up.
        Assert.Equal(1, health.CurrentArmor);

        var thorn = Object.Instantiate(Resources.Load<GameObject>("Level/prefab_trap_thorn"), new Vector3(100, 100), Quaternion.identity).GetComponent<TrapThorn>();
        // Short timings so the thorn's collider switches on within a few frames instead of after
        // its usual cycle.
        thorn.initTime = 0.1f; thorn.stayTime = 1; thorn.delayTime = 1;
        EngineLoop.Step();
        thorn.Initialization();
        // The thorn only hurts while its BoxCollider2D is enabled; this waits up to 20 frames for
        // that.
        Assert.True(EngineLoop.StepUntil(() => thorn.GetComponent<BoxCollider2D>().enabled, 20));
        Touch(thorn.GetComponent<DamageOnTouch>(), Player);
        // The armour absorbs the whole hit: health is unchanged and armour drops from 1 to 0.
        Assert.Equal((hp, 0), (health.CurrentHealth, health.CurrentArmor));
        // Waits 3.1 seconds before the enemy's touch.
        Seconds(3.1f);

        var enemy = SpawnEnemy(0, Player.transform.position + new Vector3(20, 0));
        Touch(enemy.GetComponent<DamageOnTouch>(), Player);
        // With no armour left the enemy's touch takes 2 health.
        Assert.Equal(hp - 2, health.CurrentHealth);
        // A hit that costs health leaves the player untouchable for a second.
        var boss = Spawn(Map.BossPrefabs[9], Player.transform.position + new Vector3(-20, 0));
        Touch(boss.GetComponent<DamageOnTouch>(), Player);
        // Still hp - 2: the boss touch came inside the untouchable second and did nothing.
        Assert.Equal(hp - 2, health.CurrentHealth);
        Seconds(1.1f);
        // After 1.1 s a continued contact, sent as OnTriggerStay2D, hurts again: hp - 2 - 2.
        Touch(boss.GetComponent<DamageOnTouch>(), Player, "OnTriggerStay2D");
        Assert.Equal(hp - 4, health.CurrentHealth);
    }

    [Fact]
    public void TheExtraMagazineBoughtInTheColonyEnlargesTheRunsMagazines()
    {
        // A saved ExtraMagazine of 0.2 adds 20%: 60 * 1.2 = 72.
        StartRun(() => ES3.Save("ExtraMagazine", 0.2f));
        Assert.Equal(72, InHand.WeaponAmmo.MaxAmmo);
        // Only the capacity grows; the magazine still starts with its 60 rounds.
        Assert.Equal("60/72", Text("bottomright/ammo/ammovalue"));
    }
}

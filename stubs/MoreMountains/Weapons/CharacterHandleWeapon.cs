// Stand-in for the TopDownEngine weapon-holding and inventory abilities and the weapon item
// (MoreMountains.TopDownEngine): CharacterHandleWeapon, CharacterInventory, InventoryWeapon.
using System.Collections.Generic;
using MoreMountains.InventoryEngine;
using MoreMountains.Tools;
using UnityEngine;

namespace MoreMountains.TopDownEngine
{
    /// <summary>
    /// Holds the character's weapon. CurrentWeapon (set in the inspector, or a weapon prefab that is
    /// then instantiated under WeaponAttachment) is bound to the character on Initialization; a
    /// player's shoot button holds and releases its trigger.
    /// </summary>
    public class CharacterHandleWeapon : CharacterAbility
    {
        public Weapon CurrentWeapon;
        /// <summary>Set while the weapon in hand is a melee one; Melee() strikes with it.</summary>
        public Weapon CurrentMeleeWeapon;
        public Transform WeaponAttachment;
        public WeaponAim WeaponAimComponent;
        /// <summary>The "no ammo" marker shown while the weapon fires its weak fallback shots.</summary>
        public GameObject NoAmmo;
        /// <summary>Extra damage ratio added to every weapon's own ratio (artifacts, skills).</summary>
        public float DamageCausedRatio;
        /// <summary>While set (stealth skill) the shoot button does not fire.</summary>
        public bool Stealth;

        protected override void Initialization()
        {
            base.Initialization();
            if (WeaponAttachment == null) WeaponAttachment = transform;
            if (CurrentWeapon != null) CurrentWeapon = SetupWeapon(CurrentWeapon);
            if (CurrentMeleeWeapon != null) CurrentMeleeWeapon = SetupWeapon(CurrentMeleeWeapon);
        }

        /// <summary>Instantiates a weapon prefab under WeaponAttachment (a weapon already in the scene
        /// is kept) and binds it to this character.</summary>
        protected virtual Weapon SetupWeapon(Weapon weapon)
        {
            if (!weapon.gameObject.activeInHierarchy && weapon.transform.root != transform.root)
            {
                weapon = Instantiate(weapon, WeaponAttachment);
                weapon.transform.localPosition = Vector3.zero;
            }
            var owner = _character != null ? _character : GetComponentInParent<Character>();
            weapon.SetOwner(owner, this);
            weapon.Initialization();
            weapon.InitializeAnimatorParameters();
            if (weapon._aimableWeapon != null) WeaponAimComponent = weapon._aimableWeapon;
            return weapon;
        }

        protected override void HandleInput()
        {
            if (!AbilityPermitted || Stealth || CurrentWeapon == null) return;
            if (_condition != null && _condition.CurrentState != CharacterStates.CharacterConditions.Normal) return;
            var button = _inputManager.ShootButton.State.CurrentState;
            var axis = _inputManager.ShootAxis;
            if (button == MMInput.ButtonStates.ButtonDown || axis == MMInput.ButtonStates.ButtonDown) CurrentWeapon.WeaponInputStart();
            if (button == MMInput.ButtonStates.ButtonUp || axis == MMInput.ButtonStates.ButtonUp) CurrentWeapon.WeaponInputStop();
        }

        /// <summary>One strike with the melee weapon, when the character holds one.</summary>
        public virtual void Melee()
        {
            if (CurrentMeleeWeapon != null) CurrentMeleeWeapon.ShootRequest();
        }

        public override void ResetAbility()
        {
            base.ResetAbility();
            if (CurrentWeapon != null && CurrentWeapon.WeaponState != null) CurrentWeapon.CaseWeaponStop();
        }
    }

    /// <summary>
    /// Links a character to its inventories, found by game object name: MainInventory (coins, keys,
    /// loot) and WeaponInventory (the two weapon slots; weaponIndex is the one in hand). Both get
    /// this character as Owner.
    /// </summary>
    public class CharacterInventory : CharacterAbility
    {
        public string MainInventoryName = "MainInventory";
        public string WeaponInventoryName = "WeaponInventory";
        /// <summary>The WeaponInventory slot of the weapon in hand (0 primary, 1 secondary).</summary>
        public int weaponIndex;

        protected Inventory _mainInventory;
        protected Inventory _weaponInventory;

        public Inventory MainInventory { get => Bind(ref _mainInventory, MainInventoryName); set => _mainInventory = value; }
        public Inventory WeaponInventory { get => Bind(ref _weaponInventory, WeaponInventoryName); set => _weaponInventory = value; }

        protected override void Initialization()
        {
            base.Initialization();
            Bind(ref _mainInventory, MainInventoryName);
            Bind(ref _weaponInventory, WeaponInventoryName);
        }

        protected Inventory Bind(ref Inventory inventory, string inventoryName)
        {
            if (inventory == null) inventory = Inventory.FindInventory(inventoryName);
            if (inventory != null && inventory.Owner == null) inventory.SetOwner(_character != null ? _character.gameObject : gameObject);
            return inventory;
        }

        /// <summary>The ItemID of a weapon to give as a reward: a regular weapon (WeaponManager's
        /// list without its last 15 entries) of the quality of the weapon in hand that the
        /// character does not carry yet; null when no weapon data is loaded.</summary>
        public virtual string GetWeaponRewardName()
        {
            var all = WeaponManager.WeaponDataList;
            if (all == null || all.Count == 0) return null;
            var owned = new HashSet<string>();
            int quality = 1;
            var content = WeaponInventory != null ? WeaponInventory.Content : null;
            if (content != null)
            {
                foreach (var item in content)
                    if (item != null) owned.Add(item.ItemID);
                if (weaponIndex >= 0 && weaponIndex < content.Length && content[weaponIndex] is InventoryWeapon held) quality = held.Quality;
            }
            int regular = all.Count > 15 ? all.Count - 15 : all.Count;
            var sameQuality = new List<InventoryWeapon>();
            var notOwned = new List<InventoryWeapon>();
            for (int i = 0; i < regular; i++)
            {
                var weapon = all[i];
                if (weapon == null || owned.Contains(weapon.ItemID)) continue;
                notOwned.Add(weapon);
                if (weapon.Quality == quality) sameQuality.Add(weapon);
            }
            var pool = sameQuality.Count > 0 ? sameQuality : notOwned;
            if (pool.Count == 0) return all[Random.Range(0, regular)].ItemID;
            return pool[Random.Range(0, pool.Count)].ItemID;
        }
    }

    /// <summary>A weapon as an inventory item: its card stats and the weapon it equips (Prefab,
    /// from InventoryItem, is the pickup that drops it).</summary>
    public class InventoryWeapon : InventoryItem
    {
        /// <summary>The CharacterArtifact per-type list slots (0 to 10).</summary>
        public enum WeaponTypes { Pistol, LaserBurst, MachineGun, Rifle, Shotgun, Sniper, GrenadeGun, HeavyMachineGun, LaserContinuous, RPG, Melee }

        public Weapon EquippableWeapon;
        public WeaponTypes weaponType;
        public int Quality = 1;
        public int AmmoIndex;
        public int Price;
        public int Damage;
        public float FireRate;
        public float BulletSpeed;
        public float ReloadTime;
        public int Ammo;
        public int MaxAmmo;
        public float Accuracy;
        public float KnockBackForce;
        public float CriticalRate;
    }
}

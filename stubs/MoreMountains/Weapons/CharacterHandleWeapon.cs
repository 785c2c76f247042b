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

        /// <summary>Puts weapon in hand (a prefab is instantiated, a weapon put away earlier comes out
        /// again): the one held so far stops and is put away; a melee weapon is also the one Melee()
        /// strikes with.</summary>
        public virtual Weapon ChangeWeapon(Weapon weapon)
        {
            if (WeaponAttachment == null) WeaponAttachment = transform;
            if (CurrentWeapon != null && CurrentWeapon != weapon)
            {
                if (CurrentWeapon.WeaponState != null) CurrentWeapon.CaseWeaponStop();
                CurrentWeapon.gameObject.SetActive(false);
            }
            CurrentWeapon = SetupWeapon(weapon);
            CurrentWeapon.gameObject.SetActive(true);
            CurrentMeleeWeapon = CurrentWeapon.WeaponType == InventoryWeapon.WeaponTypes.Melee ? CurrentWeapon : null;
            return CurrentWeapon;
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
    /// this character as Owner. With a weapon inventory the character carries the weapons of its two
    /// slots, the one of weaponIndex in hand: the switch button swaps them, a picked weapon takes the
    /// slot in hand, and the game view shows both with their ammo.
    /// </summary>
    public class CharacterInventory : CharacterAbility
    {
        public string MainInventoryName = "MainInventory";
        public string WeaponInventoryName = "WeaponInventory";
        /// <summary>The WeaponInventory slot of the weapon in hand (0 primary, 1 secondary).</summary>
        public int weaponIndex;

        protected Inventory _mainInventory;
        protected Inventory _weaponInventory;
        /// <summary>The weapons of the two slots once carried (the one not in hand is put away with its ammo).</summary>
        protected readonly Weapon[] _weapons = new Weapon[2];

        public Inventory MainInventory { get => Bind(ref _mainInventory, MainInventoryName); set => _mainInventory = value; }
        public Inventory WeaponInventory { get => Bind(ref _weaponInventory, WeaponInventoryName); set => _weaponInventory = value; }

        protected override void Initialization()
        {
            base.Initialization();
            Bind(ref _mainInventory, MainInventoryName);
            Bind(ref _weaponInventory, WeaponInventoryName);
            if (Slot(1 - weaponIndex) != null) Hold(1 - weaponIndex);
            if (Slot(weaponIndex) != null) EquipWeapon();
        }

        protected override void HandleInput()
        {
            if (_inputManager.SwitchWeaponButton.State.CurrentState == MMInput.ButtonStates.ButtonDown) SwitchWeapon();
        }

        /// <summary>Swaps the weapon in hand with the other slot's, when there is one.</summary>
        public virtual void SwitchWeapon()
        {
            if (Slot(1 - weaponIndex) == null) return;
            weaponIndex = 1 - weaponIndex;
            EquipWeapon();
        }

        /// <summary>A picked weapon takes the slot in hand, replacing the weapon held so far.</summary>
        public virtual void PickWeapon(InventoryWeapon weapon)
        {
            if (_weapons[weaponIndex] != null) Destroy(_weapons[weaponIndex].gameObject);
            _weapons[weaponIndex] = null;
            WeaponInventory.Content[weaponIndex] = weapon;
            EquipWeapon();
        }

        protected InventoryWeapon Slot(int index)
        {
            var content = WeaponInventory != null ? WeaponInventory.Content : null;
            return content != null && index < content.Length ? content[index] as InventoryWeapon : null;
        }

        protected Weapon Hold(int index) =>
            _weapons[index] = _character.CharacterHandleWeapon.ChangeWeapon(_weapons[index] != null ? _weapons[index] : Slot(index).EquippableWeapon);

        /// <summary>Puts the weapon of slot weaponIndex in hand and shows both weapons on the game view.</summary>
        protected virtual void EquipWeapon()
        {
            var ammo = Hold(weaponIndex).WeaponAmmo;
            var notify = Singleton<UINotify>.Get();
            notify.SendNotification(UIEvent.UpdateFirstWeapon, Slot(weaponIndex).Icon);
            notify.SendNotification(UIEvent.UpdateFirstWeaponAmmo, ammo != null ? ammo.CurrentAmmoAvailable : 0, ammo != null ? ammo.MaxAmmo : 0);
            var other = Slot(1 - weaponIndex);
            var otherAmmo = _weapons[1 - weaponIndex] != null ? _weapons[1 - weaponIndex].WeaponAmmo : null;
            notify.SendNotification(UIEvent.UpdateSecondWeapon, other != null, other != null ? other.Icon : null,
                otherAmmo != null ? otherAmmo.CurrentAmmoAvailable : 0, otherAmmo != null ? otherAmmo.MaxAmmo : 0);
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

using UnityEngine;

namespace MoreMountains.TopDownEngine
{ 
    public class KeyOperatedWeaponChest : KeyOperatedChest
    {
        /// <summary>
        /// the weapon data
        /// </summary>
        protected InventoryWeapon weaponData;

        /// <summary>
        /// Sets up the weapon held by this chest
        /// </summary>
        /// <param name="weaponData">the weapon to show and give</param>
        public void Setup(InventoryWeapon weaponData)
        {
            // Must run before the chest is unlocked, or UnlockChest has no weapon to spawn.
            this.weaponData = weaponData;
            sprite.sprite = this.weaponData.Icon;
        }

        public override void UnlockChest()
        {
            base.UnlockChest();
            // Hides the preview icon and spawns the real weapon prefab 2 units above the chest.
            sprite.enabled = false;
            Instantiate(weaponData.Prefab, transform.position + Vector3.up * 2, Quaternion.identity);
        }
    }
}

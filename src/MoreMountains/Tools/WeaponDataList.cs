/*
 * A ScriptableObject asset holding the InventoryWeapon entries and an ID string; WeaponManager
 * loads it from Resources and copies the list.
 */
using System.Collections.Generic;
using UnityEngine;
using MoreMountains.TopDownEngine;
using MoreMountains.InventoryEngine;


namespace MoreMountains.Tools
{
    /// <summary>
    /// Weapon SO List
    /// </summary>
    [CreateAssetMenu(fileName = "WeaponDataList", menuName = "MoreMountains/Weapon Data List")]
    public class WeaponDataList : ScriptableObject
    {
        public List<InventoryWeapon> WeaponDatas;
        public string WeaponListID = "WeaponDataList";
    }
}

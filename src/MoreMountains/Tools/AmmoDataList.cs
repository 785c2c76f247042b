/*
 * A ScriptableObject asset holding a list of BaseItem ammo entries plus an ID string;
 * WeaponManager loads it from Resources and copies the list.
 */
using System.Collections.Generic;
using UnityEngine;
using MoreMountains.InventoryEngine;

namespace MoreMountains.Tools
{
    /// <summary>
    /// Ammo SO List
    /// </summary>
    [CreateAssetMenu(fileName = "AmmoDataList", menuName = "MoreMountains/Ammo Data List")]
    public class AmmoDataList : ScriptableObject
    {
        public List<BaseItem> AmmoDatas;
        public string AmmoListID = "AmmoDataList";
    }
}

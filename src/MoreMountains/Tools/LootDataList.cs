/*
 * A ScriptableObject asset holding the BaseItem loot entries and an ID string; LootManager loads
 * it from Resources and copies the list.
 */
using System.Collections.Generic;
using UnityEngine;
using MoreMountains.InventoryEngine;

namespace MoreMountains.Tools
{
    /// <summary>
    /// Loots SO List
    /// </summary>
    [CreateAssetMenu(fileName = "LootDataList", menuName = "MoreMountains/Loot Data List")]
    public class LootDataList : ScriptableObject
    {
        public List<BaseItem> LootDatas;
        public string LootListID = "LootDataList";
    }
}

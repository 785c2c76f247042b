/*
 * Defines a key inventory item whose use always succeeds.
 */
using MoreMountains.InventoryEngine;

namespace MoreMountains.TopDownEngine
{
    [System.Serializable]
    [UnityEngine.CreateAssetMenu(fileName="InventoryEngineKey", menuName="MoreMountains/TopDownEngine/InventoryEngineKey", order=1)]
    public class InventoryEngineKey : InventoryEngine.InventoryItem
    {
        public override bool Use()
        {
            base.Use();
            // Returns true whether or not the inventory has an owner.
            return true;
        }
    }
}

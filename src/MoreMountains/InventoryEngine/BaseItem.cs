namespace MoreMountains.InventoryEngine
{
    /// <summary>
    /// An inventory item with a quality (1 to 6), as loot and ammo are shown on cards.
    /// </summary>
    public class BaseItem : InventoryItem
    {
        public int Quality = 1;
    }
}

// Stand-in for the MoreMountains InventoryEngine asset (MoreMountains.InventoryEngine): inventories
// named by their game object that really hold item quantities, items as ScriptableObjects, the
// Pick event and the picker component.
using System.Collections.Generic;
using MoreMountains.Tools;
using UnityEngine;

namespace MoreMountains.InventoryEngine
{
    public enum ItemClasses { Neutral, Loot }

    public enum MMInventoryEventType { Pick }

    /// <summary>
    /// An inventory request. Pick adds EventItem x Quantity to the inventory named
    /// TargetInventoryName (the live Inventory whose game object has that name).
    /// </summary>
    public struct MMInventoryEvent
    {
        public MMInventoryEventType InventoryEventType;
        public object Slot;
        public string TargetInventoryName;
        public InventoryItem EventItem;
        public int Quantity;
        public int Index;

        static MMInventoryEvent e;

        public static void Trigger(MMInventoryEventType eventType, object slot, string targetInventoryName, InventoryItem eventItem, int quantity, int index)
        {
            e.InventoryEventType = eventType;
            e.Slot = slot;
            e.TargetInventoryName = targetInventoryName;
            e.EventItem = eventItem;
            e.Quantity = quantity;
            e.Index = index;
            MMEventManager.TriggerEvent(e);
        }
    }

    /// <summary>
    /// An item definition. Inventory slots hold copies whose Quantity is the stack size; items of
    /// the same ItemID stack up to MaximumStack per slot.
    /// </summary>
    public class InventoryItem : ScriptableObject
    {
        public string ItemID;
        public string ItemName;
        public string Description;
        public Sprite Icon;
        /// <summary>The pickup prefab that drops this item in the world.</summary>
        public GameObject Prefab;
        public ItemClasses ItemClass;
        public int Quantity = 1;
        public int MaximumStack = 1;
        public string TargetInventoryName = "MainInventory";

        /// <summary>The live inventory named TargetInventoryName (null when there is none).</summary>
        public Inventory TargetInventory => Inventory.FindInventory(TargetInventoryName);

        /// <summary>What using one unit does; true means it was used up.</summary>
        public virtual bool Use() => true;
    }

    /// <summary>
    /// A list of item stacks, named by its game object (for example "MainInventory"). It answers
    /// Pick events sent to its name; Owner is the character it belongs to. A Persistent inventory
    /// writes its slots (ItemID and quantity each) on the "Save" MMGameEvent or MMSaveGameEvent and
    /// reads them back on "Load" (file "&lt;name&gt;.inventory" in the "Inventory" save folder).
    /// </summary>
    public class Inventory : MonoBehaviour, MMEventListener<MMInventoryEvent>, MMEventListener<MMGameEvent>, MMEventListener<MMSaveGameEvent>
    {
        /// <summary>Coin drop bonus ratio from artifacts; coins picked in the world get this much extra.</summary>
        public static float CoinDrop;

        public InventoryItem[] Content = new InventoryItem[0];
        public GameObject Owner;
        public bool Persistent = true;

        /// <summary>Every item template added to an inventory, by ItemID: AddItem(name) after a
        /// stack ran out, and loading a save, find the item here first.</summary>
        protected static readonly Dictionary<string, InventoryItem> _knownItems = new Dictionary<string, InventoryItem>();

        [System.Serializable]
        protected class SavedInventory
        {
            public string[] ItemIDs;
            public int[] Quantities;
        }

        protected const string SaveFolderName = "Inventory";
        protected string SaveFileName => gameObject.name + ".inventory";

        /// <summary>The live inventory whose game object is called name (an active one first).</summary>
        internal static Inventory FindInventory(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            Inventory inactive = null;
            foreach (var inventory in FindObjectsOfType<Inventory>(true))
            {
                if (inventory.gameObject.name != name) continue;
                if (inventory.isActiveAndEnabled) return inventory;
                if (inactive == null) inactive = inventory;
            }
            return inactive;
        }

        public virtual void SetOwner(GameObject newOwner) => Owner = newOwner;

        /// <summary>Adds quantity of item, filling existing stacks of its ItemID first.</summary>
        public virtual bool AddItem(InventoryItem itemToAdd, int quantity)
        {
            if (itemToAdd == null || quantity <= 0) return false;
            string id = ItemKey(itemToAdd);
            if (!_knownItems.TryGetValue(id, out var known) || known == null) _knownItems[id] = itemToAdd;
            int max = Mathf.Max(1, itemToAdd.MaximumStack);
            int left = quantity;
            if (Content == null) Content = new InventoryItem[0];
            for (int i = 0; i < Content.Length && left > 0; i++)
            {
                var slot = Content[i];
                if (slot == null || ItemKey(slot) != id || slot.Quantity >= max) continue;
                int add = Mathf.Min(left, max - slot.Quantity);
                slot.Quantity += add;
                left -= add;
            }
            while (left > 0)
            {
                int add = Mathf.Min(left, max);
                var copy = Instantiate(itemToAdd);
                copy.name = itemToAdd.name;
                copy.ItemID = id;
                copy.Quantity = add;
                int index = System.Array.IndexOf(Content, null);
                if (index < 0)
                {
                    System.Array.Resize(ref Content, Content.Length + 1);
                    index = Content.Length - 1;
                }
                Content[index] = copy;
                left -= add;
            }
            ContentChanged(id);
            return true;
        }

        /// <summary>Adds quantity of the item with that ItemID (or ItemName). An item never seen
        /// here is looked up at Resources "Data/data_item_" + itemID, else made on the spot.</summary>
        public virtual bool AddItem(string itemID, int quantity)
        {
            if (string.IsNullOrEmpty(itemID)) return false;
            return AddItem(FindTemplate(itemID), quantity);
        }

        /// <summary>Uses quantity units of the item: each unit runs the item's Use() and, when it
        /// returns true, leaves the stack. Stops at the first refusal or when none is left.</summary>
        public virtual bool UseItem(string itemID, int quantity)
        {
            bool usedAll = true;
            for (int n = 0; n < quantity; n++)
            {
                int index = LastIndexOf(itemID);
                if (index < 0 || !Content[index].Use()) { usedAll = false; break; }
                RemoveItem(index, 1);
            }
            return usedAll;
        }

        /// <summary>Takes quantity units out of the stack at index; an emptied slot becomes null.</summary>
        public virtual bool RemoveItem(int index, int quantity)
        {
            if (Content == null || index < 0 || index >= Content.Length || Content[index] == null || quantity <= 0) return false;
            var slot = Content[index];
            string id = ItemKey(slot);
            slot.Quantity -= quantity;
            if (slot.Quantity <= 0) Content[index] = null;
            ContentChanged(id);
            return true;
        }

        /// <summary>Total quantity of the item with that ItemID (or ItemName).</summary>
        public virtual int GetQuantity(string itemID)
        {
            int total = 0;
            foreach (int i in InventoryContains(itemID)) total += Content[i].Quantity;
            return total;
        }

        /// <summary>Indexes of the slots holding the item with that ItemID (or ItemName).</summary>
        public virtual List<int> InventoryContains(string itemID)
        {
            var list = new List<int>();
            if (Content == null) return list;
            for (int i = 0; i < Content.Length; i++)
                if (Content[i] != null && Content[i].Quantity > 0 && Matches(Content[i], itemID)) list.Add(i);
            return list;
        }

        public virtual void OnMMEvent(MMInventoryEvent inventoryEvent)
        {
            if (inventoryEvent.TargetInventoryName != gameObject.name) return;
            if (inventoryEvent.InventoryEventType == MMInventoryEventType.Pick)
                AddItem(inventoryEvent.EventItem, inventoryEvent.Quantity);
        }

        public virtual void OnMMEvent(MMGameEvent gameEvent)
        {
            if (!Persistent) return;
            if (gameEvent.EventName == "Save") SaveInventory();
            else if (gameEvent.EventName == "Load") LoadSavedInventory();
        }

        public virtual void OnMMEvent(MMSaveGameEvent saveEvent)
        {
            if (Persistent && saveEvent.EventName == "Save") SaveInventory();
        }

        protected virtual void OnEnable()
        {
            this.MMEventStartListening<MMInventoryEvent>();
            this.MMEventStartListening<MMGameEvent>();
            this.MMEventStartListening<MMSaveGameEvent>();
        }

        protected virtual void OnDisable()
        {
            this.MMEventStopListening<MMInventoryEvent>();
            this.MMEventStopListening<MMGameEvent>();
            this.MMEventStopListening<MMSaveGameEvent>();
        }

        protected virtual void SaveInventory()
        {
            int count = Content != null ? Content.Length : 0;
            var saved = new SavedInventory { ItemIDs = new string[count], Quantities = new int[count] };
            for (int i = 0; i < count; i++)
            {
                if (Content[i] != null && !_knownItems.ContainsKey(ItemKey(Content[i]))) _knownItems[ItemKey(Content[i])] = Content[i];
                saved.ItemIDs[i] = Content[i] != null ? ItemKey(Content[i]) : "";
                saved.Quantities[i] = Content[i] != null ? Content[i].Quantity : 0;
            }
            MMSaveLoadManager.Save(saved, SaveFileName, SaveFolderName);
        }

        /// <summary>Rebuilds the slots from the save, when there is one.</summary>
        protected virtual void LoadSavedInventory()
        {
            var saved = MMSaveLoadManager.Load(typeof(SavedInventory), SaveFileName, SaveFolderName) as SavedInventory;
            if (saved == null || saved.ItemIDs == null) return;
            Content = new InventoryItem[saved.ItemIDs.Length];
            for (int i = 0; i < Content.Length; i++)
            {
                string id = saved.ItemIDs[i];
                int quantity = saved.Quantities != null && i < saved.Quantities.Length ? saved.Quantities[i] : 0;
                if (string.IsNullOrEmpty(id) || quantity <= 0) continue;
                var copy = Instantiate(FindTemplate(id));
                copy.name = id;
                copy.ItemID = id;
                copy.Quantity = quantity;
                Content[i] = copy;
            }
            ContentChanged("coin");
            ContentChanged("key");
        }

        /// <summary>The player's main inventory tells the game view its coin and key counts.</summary>
        protected virtual void ContentChanged(string itemID)
        {
            if (gameObject.name != "MainInventory") return;
            if (itemID == "coin") Singleton<UINotify>.Get().SendNotification(UIEvent.UpdateCoin, GetQuantity("coin"));
            else if (itemID == "key") Singleton<UINotify>.Get().SendNotification(UIEvent.UpdateKey, GetQuantity("key"));
        }

        protected int LastIndexOf(string itemID)
        {
            var slots = InventoryContains(itemID);
            return slots.Count == 0 ? -1 : slots[slots.Count - 1];
        }

        /// <summary>The item with that ItemID (or ItemName): one added before, the asset
        /// "Data/data_item_" + itemID, an entry of the loaded weapon, ammo or loot lists, or else a
        /// plain item made on the spot.</summary>
        protected InventoryItem FindTemplate(string itemID)
        {
            foreach (var known in _knownItems.Values)
                if (known != null && Matches(known, itemID)) return known;
            if (Content != null)
                foreach (var slot in Content)
                    if (slot != null && Matches(slot, itemID)) return slot;
            var loaded = Resources.Load<InventoryItem>("Data/data_item_" + itemID);
            if (loaded != null) return loaded;
            var listed = FindIn(WeaponManager.WeaponDataList, itemID) ?? FindIn(WeaponManager.AmmoDataList, itemID) ?? FindIn(LootManager.LootDataList, itemID);
            if (listed != null) return listed;
            var made = ScriptableObject.CreateInstance<InventoryItem>();
            made.name = itemID;
            made.ItemID = itemID;
            made.ItemName = itemID;
            made.MaximumStack = int.MaxValue;
            return made;
        }

        static InventoryItem FindIn<T>(List<T> list, string itemID) where T : InventoryItem
        {
            if (list == null) return null;
            foreach (var item in list)
                if (item != null && Matches(item, itemID)) return item;
            return null;
        }

        static bool Matches(InventoryItem item, string itemID) =>
            !string.IsNullOrEmpty(itemID) && (item.ItemID == itemID || (string.IsNullOrEmpty(item.ItemID) && item.ItemName == itemID));

        static string ItemKey(InventoryItem item) => !string.IsNullOrEmpty(item.ItemID) ? item.ItemID : item.ItemName ?? item.name;
    }

    /// <summary>
    /// Gives its Item (Quantity units) to the item's target inventory when the player touches it.
    /// When the object also carries a PickableItem, that component decides when to pick and calls
    /// Pick itself.
    /// </summary>
    public class ItemPicker : MonoBehaviour
    {
        public InventoryItem Item;
        public int Quantity = 1;

        /// <summary>True when the item exists and its target inventory is there to take it.</summary>
        public virtual bool Pickable() => Item != null && Quantity > 0 && Inventory.FindInventory(Item.TargetInventoryName) != null;

        public virtual void Pick() => Pick(Item != null ? Item.TargetInventoryName : null);

        public virtual void Pick(string targetInventoryName)
        {
            var inventory = Inventory.FindInventory(targetInventoryName);
            if (Item == null || inventory == null)
            {
                PickFail();
                return;
            }
            int quantity = Quantity;
            if (Item.ItemID == "coin" && Inventory.CoinDrop != 0f)
                quantity = Mathf.Max(0, Mathf.RoundToInt(Quantity * (1f + Inventory.CoinDrop)));
            if (!inventory.AddItem(Item, quantity))
            {
                PickFail();
                return;
            }
            PickSuccess();
            if (GetComponent<MoreMountains.TopDownEngine.PickableItem>() == null) gameObject.SetActive(false);
        }

        public virtual void OnTriggerEnter2D(Collider2D collider)
        {
            if (GetComponent<MoreMountains.TopDownEngine.PickableItem>() != null) return;
            if (!MoreMountains.TopDownEngine.PlayerCheck.IsPlayer(collider.gameObject)) return;
            Pick();
        }

        protected virtual void PickSuccess() { }
        protected virtual void PickFail() { }
    }
}

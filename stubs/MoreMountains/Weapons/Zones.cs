// Stand-in for the TopDownEngine pickups and activation zones (MoreMountains.TopDownEngine), as
// this project extended them: PickableItem (picked on touch or drawn to the player),
// ButtonActivated (a zone the player activates) and KeyOperatedZone (the level's room doors).
using MoreMountains.Feedbacks;
using MoreMountains.InventoryEngine;
using MoreMountains.Tools;
using UnityEngine;
using UnityEngine.Events;

namespace MoreMountains.TopDownEngine
{
    /// <summary>
    /// An item the player picks by touching it (OnTriggerEnter2D) or, with AutoAbsorb, that flies to
    /// the player once within AbsorbDistance and is picked on arrival. Picking: CheckIfPickable,
    /// PickableItemEvent, the ItemPicker on the same object (if any) fills its inventory (a weapon goes
    /// to the picker's hand: CharacterInventory.PickWeapon), Pick applies the effect, and the object
    /// is disabled. Listens to MMGameEvent (OnMMEvent).
    /// </summary>
    public class PickableItem : MonoBehaviour, MMEventListener<MMGameEvent>
    {
        /// <summary>True while the player can pick this item (PickableWeapon: inside its trigger).</summary>
        public bool isActive;
        public bool AutoAbsorb;
        public float AbsorbDistance = 5f;
        public float AbsorbSpeed = 10f;

        /// <summary>The player (found by Start).</summary>
        protected Transform _target;
        protected ItemPicker _itemPicker;
        protected GameObject _collidingObject;

        protected virtual void Start()
        {
            _itemPicker = GetComponent<ItemPicker>();
            var player = PlayerCheck.FindPlayer();
            _target = player != null ? player.transform : null;
        }

        protected virtual void OnEnable() => this.MMEventStartListening<MMGameEvent>();

        protected virtual void OnDisable() => this.MMEventStopListening<MMGameEvent>();

        public virtual void OnMMEvent(MMGameEvent gameEvent) { }

        protected virtual void Update()
        {
            if (!AutoAbsorb) return;
            if (_target == null)
            {
                var player = PlayerCheck.FindPlayer();
                if (player == null) return;
                _target = player.transform;
            }
            if (!_target.gameObject.activeInHierarchy) return;
            if (Vector3.Distance(transform.position, _target.position) > AbsorbDistance) return;
            if (!CheckIfPickable()) return;
            transform.position = Vector3.MoveTowards(transform.position, _target.position, AbsorbSpeed * Time.deltaTime);
            if (Vector3.Distance(transform.position, _target.position) <= 0.25f)
            {
                _collidingObject = _target.gameObject;
                PickItem(_target.gameObject);
            }
        }

        /// <summary>The player touching the item picks it.</summary>
        public virtual void OnTriggerEnter2D(Collider2D collider)
        {
            if (!PlayerCheck.IsPlayer(collider.gameObject)) return;
            _collidingObject = collider.gameObject;
            PickItem(collider.gameObject);
        }

        /// <summary>Whether the item can be picked now: its ItemPicker's inventory must take it.</summary>
        protected virtual bool CheckIfPickable()
        {
            if (_itemPicker == null) _itemPicker = GetComponent<ItemPicker>();
            return _itemPicker == null || _itemPicker.Pickable();
        }

        public virtual void PickItem(GameObject picker)
        {
            if (_itemPicker == null) _itemPicker = GetComponent<ItemPicker>();
            if (!gameObject.activeInHierarchy || !CheckIfPickable()) return;
            PickableItemEvent.Trigger(this, picker);
            var inventory = picker != null ? picker.GetComponentInParent<CharacterInventory>() : null;
            if (_itemPicker != null && _itemPicker.Item is InventoryWeapon weapon && inventory != null) inventory.PickWeapon(weapon);
            else if (_itemPicker != null) _itemPicker.Pick();
            Pick(picker);
            isActive = false;
            gameObject.SetActive(false);
        }

        /// <summary>The item's effect on the picker.</summary>
        protected virtual void Pick(GameObject picker) { }
    }

    /// <summary>
    /// A zone the player activates. With AutoActivation, the player entering the zone presses it
    /// (TriggerButtonAction); a zone may be used MaxNumberOfActivations times (0: no limit).
    /// </summary>
    public class ButtonActivated : MonoBehaviour
    {
        public bool AutoActivation = true;
        public int MaxNumberOfActivations;
        public MMFeedbacks ActivationFeedback;
        public MMFeedbacks DeactivationFeedback;

        protected Collider2D _collider2D;
        protected int _numberOfActivations;

        protected virtual void OnEnable()
        {
            if (_collider2D == null) _collider2D = GetComponent<Collider2D>();
        }

        protected virtual void OnTriggerEnter2D(Collider2D collider) => TriggerEnter(collider.gameObject);

        protected virtual void OnTriggerExit2D(Collider2D collider) { }

        protected virtual void OnTriggerEnter(Collider collider) => TriggerEnter(collider.gameObject);

        protected void TriggerEnter(GameObject other)
        {
            if (AutoActivation && PlayerCheck.IsPlayer(other)) TriggerButtonAction();
        }

        /// <summary>Activates the zone when it has uses left, else shows the error.</summary>
        public virtual void TriggerButtonAction()
        {
            if (!CheckNumberOfUses())
            {
                PromptError();
                return;
            }
            ActivateZone();
        }

        public virtual bool CheckNumberOfUses() => MaxNumberOfActivations <= 0 || _numberOfActivations < MaxNumberOfActivations;

        /// <summary>The refusal shown on the zone's prompt (no prompt here).</summary>
        public virtual void PromptError() { }

        /// <summary>Counts one use and plays the activation feedback.</summary>
        public virtual void ActivateZone()
        {
            _numberOfActivations++;
            if (ActivationFeedback != null) ActivationFeedback.PlayFeedbacks(transform.position);
        }
    }

    /// <summary>
    /// A room door. DoorBlock (the closed door) is shown until the player opens the door by
    /// entering it (with the key KeyID from the main inventory when RequiresKey). LockDoor closes a
    /// door the player opened; UnlockDoor opens the door for good.
    /// </summary>
    public class KeyOperatedZone : ButtonActivated
    {
        public bool RequiresKey;
        public string KeyID;
        public UnityEvent KeyAction;
        public GameObject DoorBlock;
        /// <summary>The grid step from the door's room to the room beyond it.</summary>
        public Vector2Int DoorDirection;
        /// <summary>Set once the player opened the door.</summary>
        public bool isActive;
        public bool Lock;
        /// <summary>Set by UnlockDoor: the door stays open.</summary>
        public bool isIgnore;

        protected GameObject _collidingObject;

        protected override void OnTriggerEnter2D(Collider2D collider)
        {
            _collidingObject = collider.gameObject;
            base.OnTriggerEnter2D(collider);
        }

        public override void TriggerButtonAction()
        {
            if (isIgnore || Lock) return;
            if (!CheckNumberOfUses())
            {
                PromptError();
                return;
            }
            if (RequiresKey)
            {
                var inventory = _collidingObject != null ? _collidingObject.GetComponentInParent<CharacterInventory>() : null;
                if (inventory == null || inventory.MainInventory == null || inventory.MainInventory.InventoryContains(KeyID).Count == 0)
                {
                    PromptError();
                    return;
                }
                inventory.MainInventory.UseItem(KeyID, 1);
            }
            isActive = true;
            KeyAction?.Invoke();
            ActivateZone();
            if (DoorBlock != null) DoorBlock.SetActive(false);
        }

        public virtual void LockDoor()
        {
            Lock = true;
            if (isActive)
            {
                if (DoorBlock != null) DoorBlock.SetActive(true);
                if (DeactivationFeedback != null) DeactivationFeedback.PlayFeedbacks();
            }
        }

        public virtual void UnlockDoor()
        {
            Lock = false;
            isActive = false;
            KeyAction?.Invoke();
            ActivateZone();
            isIgnore = true;
            if (DoorBlock != null) DoorBlock.SetActive(false);
        }
    }

    /// <summary>Who counts as the player: an object tagged "Player" or under a Player Character.</summary>
    internal static class PlayerCheck
    {
        internal static bool IsPlayer(GameObject other)
        {
            if (other == null) return false;
            if (other.CompareTag("Player")) return true;
            var character = other.GetComponentInParent<Character>();
            return character != null && character.CharacterType == Character.CharacterTypes.Player;
        }

        internal static GameObject FindPlayer()
        {
            var tagged = GameObject.FindWithTag("Player");
            if (tagged != null) return tagged;
            foreach (var character in Object.FindObjectsOfType<Character>())
                if (character.CharacterType == Character.CharacterTypes.Player) return character.gameObject;
            return null;
        }
    }
}

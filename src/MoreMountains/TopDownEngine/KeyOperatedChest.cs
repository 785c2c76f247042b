using UnityEngine;
using UnityEngine.Events;
using MoreMountains.Feedbacks;
using MoreMountains.Tools;
using System.Collections.Generic;

namespace MoreMountains.TopDownEngine
{ 
    /// <summary>
    /// Add this to a chest and, provided a player has the specified key in their inventory, they can open the chest
    /// </summary>
    [AddComponentMenu("TopDown Engine/Environment/Key Operated Chest")]
    public class KeyOperatedChest : ButtonActivated, MMEventListener<MMGameEvent>
    {
        /// whether or not a key is needed to unlock this chest
        [Header("Key")]
        public bool RequiresKey = true;
        /// the ID of the key required to unlock this chest
        public string KeyID;
        /// an event to trigger when the has been opened
        public UnityEvent KeyAction;
        /// whether or not a free key is needed to unlock this chest. false means any key would do.
        public bool RequiresFreeKey = false;
        /// if true, the chest needs to be unlocked before it can be opened.
        public bool NeedLock;
        /// the lock of chest that can be unlocked
        [MMCondition("NeedLock", true)]
        public GameObject Lock;

        /// whether or not this chest is active
        [MMReadOnly]
        public bool isActive;
        /// whether or not this chest is unlocked
        [MMReadOnly]
        public bool isOpened;
        /// whether or not the chest opening animation is still running
        [MMReadOnly]
        public bool isOpeningAnimationFinished;

        /// <summary>
        /// Starting state
        /// </summary>
        protected virtual void Start()
        {
            // The same Animator is switched off in Update the first time absorbing starts.
            model = GetComponent<Animator>();
            // Created here, so Start must run before TriggerButtonAction, which clears this list.
            _keyList = new List<int>();
            
            if(NeedLock)
            {
                // Lock must be assigned in the inspector whenever NeedLock is set.
                Lock.SetActive(true);
            }
        }
        
        /// <summary>
        /// if needs to automatically absorb the item
        /// </summary>
        [Header("AutoAbsorb")]
        public bool NeedAutoAbsorb = true;
        /// <summary>
        /// the object that needs to be absorbed
        /// </summary>
        [MMCondition("NeedAutoAbsorb", true)]
        public SpriteRenderer sprite;
        // <summary>
        /// the absorbable distance
        /// </summary>
        [MMCondition("NeedAutoAbsorb", true)]
        public float Distance = 5f;
        /// <summary>
        /// the absorbable speed
        /// </summary>
        [MMCondition("NeedAutoAbsorb", true)]
        public float Speed = 10f;
        /// <summary>
        /// if the item is disable
        /// </summary>
        [MMReadOnly]
        public bool isDisable;
        /// <summary>
        /// animator
        /// </summary>
        protected Animator model;
        /// <summary>
        /// the colliding object
        /// </summary>
        protected GameObject _collidingObject;
        /// <summary>
        /// the key of keylist
        /// </summary>
        protected List<int> _keyList;
        /// <summary>
        /// the directition
        /// </summary>
        protected Vector3 dir;


        /// <summary>
        /// Every frame, absorbs the chest's content towards the colliding object once it is close enough
        /// </summary>
        protected virtual void Update()
        {
            // Set once the content reaches the player, which stops all absorbing for good.
            if(isDisable)
            {
                return;
            }
            if (!NeedAutoAbsorb)
            {
                return;
            }
            // Absorbing needs three things: OnChestOpened has been called, something has entered
            // the trigger, and the sprite is within Distance of it (5 by default).
            if (isOpeningAnimationFinished
                && _collidingObject
                && Vector3.Distance(sprite.transform.position, _collidingObject.transform.position) <= Distance)
            {
                if (model.enabled)
                {
                    model.enabled = false;
                }
                Absorb();
            }
        }

        /// <summary>
        /// triggered when something enters the trigger
        /// </summary>
        /// <param name="collider">what's entering the trigger.</param>
		protected override void OnTriggerEnter2D(Collider2D collider)
		{
            // Any collider entering counts, with no tag or layer check here, and it also becomes
            // the target the content drifts toward.
            isActive = true;
            _collidingObject = collider.gameObject;
            Singleton<UINotify>.Get().SendNotification(UIEvent.UpdatePickUpButton, true);
        }

        /// <summary>
        /// When the player exits the chest's zone, we record it and it won't be able to open it from there
        /// </summary>
        /// <param name="collider">what's entering the trigger.</param>
        protected override void OnTriggerExit2D(Collider2D collider)
		{            
			// _collidingObject is kept on exit, so an opened chest's content can still drift
			// toward whoever left.
			isActive = false;
            Singleton<UINotify>.Get().SendNotification(UIEvent.UpdatePickUpButton, false);
        }

        /// <summary>
        /// Unlocks the chest if everything's right
        /// </summary>
        public override void TriggerButtonAction()
		{
            // An opened chest ignores further presses, so a second key is never used.
            if (isOpened)
			{
                return;
			}            

            if (_collidingObject == null)
			{
				return;
			}
           
			if (RequiresKey)
			{
                CharacterInventory actualInventory = _collidingObject.MMGetComponentNoAlloc<CharacterInventory>();

                if (actualInventory == null)
                {
                    PromptError();
                    return;
                }
                // The list is replaced by the inventory's result on the next line, so Clear only
                // empties the previous list.
                _keyList.Clear();
                _keyList = actualInventory.MainInventory.InventoryContains(KeyID);
                // With no matching key, the free-key view opens and nothing is used up.
                if (_keyList.Count == 0)
				{
                    Singleton<UIManager>.Get().CreateView(UI_Type_Enum.E_FreeKey);
                    PromptError();
                    return;
                }
                else
                {
                    // The chest unlocks before exactly one key is consumed.
                    UnlockChest();
                    actualInventory.MainInventory.UseItem(KeyID, 1);
                }
            }
            else
			{
                UnlockChest();
            }
		}

        /// <summary>
        /// Called when the player has the right key, unlocks the chest, prevents it from being opened again, and plays the activation feedback
        /// </summary>
        public virtual void UnlockChest()
        {
            // Disabling the collider stops further enter and exit events, so the pickup button is
            // not shown again.
            isActive = false;
            isOpened = true;
            _collider2D.enabled = false;
            ActivationFeedback?.PlayFeedbacks(this.transform.position, 1f);
        }

        /// <summary>
        /// Public so it can be called from outside; it is the only place in the shown code that
        /// lets Update start absorbing.
        /// </summary>
        public void OnChestOpened()
        {
            isOpeningAnimationFinished = true;
        }

        /// <summary>
        /// Change the position of the sprite showing inside of the chest
        /// </summary>
        protected virtual void Absorb()
        {
            // The sprite moves in a straight line at Speed units per second, for example 10 at 60
            // fps is about 0.17 units per frame.
            dir = (_collidingObject.transform.position - sprite.transform.position).normalized;
            sprite.transform.position += dir * Time.deltaTime * Speed;
            // Within 0.25 units the sprite is hidden and isDisable is set, so OnAbsorbed runs only
            // once.
            if (Vector3.Distance(sprite.transform.position, _collidingObject.transform.position) <= 0.25f)
            {
                isDisable = true;
                sprite.gameObject.SetActive(false);
                OnAbsorbed();
            }
        }

        /// <summary>
        /// Hook for subclasses that runs once, when the content reaches the player.
        /// </summary>
        protected virtual void OnAbsorbed()
        {

        }

        /// <summary>
        /// OnEvent, we open the chest if needed
        /// </summary>
        public virtual void OnMMEvent(MMGameEvent chestEvent)
		{
            // A "PickUp" event opens the chest only while something is inside its trigger.
            if(chestEvent.EventName == "PickUp")
			{
                if(isActive)
				{
                    TriggerButtonAction();
				}
			}
        }

        /// <summary>
        /// On Enable, we start listening for MMGameEvents
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();
            this.MMEventStartListening<MMGameEvent>();
        }

        /// <summary>
        /// On Disable, we stop listening for MMGameEvents
        /// </summary>
        protected virtual void OnDisable()
        {
            this.MMEventStopListening<MMGameEvent>();
        }
    }
}

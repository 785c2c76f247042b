using UnityEngine;
using MoreMountains.Tools;

namespace MoreMountains.TopDownEngine
{ 
    /// <summary>
    /// Add this to a zone and, unless it is locked, activating it opens its door block
    /// </summary>
    public class KeyOperatedGuideZone : ButtonActivated 
    {
        /// whether or not this zone is active
        [MMReadOnly]
        public bool isActive;
        public GameObject DoorBlock;
        /// whether or not this zone is locked
        [MMReadOnly]
        public bool Lock;
        [MMReadOnly]
        public bool isIgnore;

		protected override void OnTriggerEnter2D(Collider2D collider) 
		{
            base.OnTriggerEnter2D(collider);
        }

        protected override void OnTriggerEnter(Collider collider)
        {
            base.OnTriggerEnter(collider);
        }

        public override void TriggerButtonAction()
        {
            // Presses do nothing outside the Idle state, i.e. during a battle.
            if(GameManager.Instance.GameState != GameState.GameState_Idle)
			{
                return;
			}

            // Set by UnlockDoor, after which the button never works again.
            if (isIgnore)
                return;
            if (Lock)
            {
                return;
            }
            
            // Uses up one of the zone's allowed activations, or shows the error once none are
            // left.
            if (!CheckNumberOfUses())
            {
                PromptError();
                return;
            }

            // Records that the door was opened by a press, so that LockDoor knows to show the
            // block again.
            isActive = true;
            TriggerKeyAction();
            ActivateZone();
            DoorBlock.SetActive(false);
        }
        protected virtual void TriggerKeyAction()
        {
            
        }

        /// <summary>
        /// Always sets the lock, but shows the block and plays feedback only if a press had opened
        /// the door.
        /// </summary>
        public virtual void LockDoor()
        {
            Lock = true;
            if (isActive)
            {
                if (DoorBlock)
                {
                    DoorBlock.SetActive(true);
                }
                DeactivationFeedback?.PlayFeedbacks();
            }
        }

        /// <summary>
        /// Opens the door for good. isActive is cleared so a later LockDoor does not bring the
        /// block back, and isIgnore turns the button off.
        /// </summary>
        public virtual void UnlockDoor()
        {
            Lock = false;
            isActive = false;
            TriggerKeyAction();
            ActivateZone();
            isIgnore = true;
            DoorBlock.SetActive(false);
        }
    }
}

/*
 * Moves the character toward its brain's target at a fixed speed, steering each axis on its own.
 * Every PerformAction sets horizontal and vertical input to +1 or -1 toward the target, then
 * zeroes any axis already within MinimumDistance. Entering the state swaps the movement speed to
 * SpeedBase; exiting restores the speed captured at initialization and clears both axes.
 */
using UnityEngine;
using MoreMountains.Tools;

namespace MoreMountains.TopDownEngine
{
    [RequireComponent(typeof(CharacterMovement))]
    public class AIActionMoveTowardsTargetSpeedBase2D : AIAction
    {
        /// the minimum distance at which we should stop moving when reaching a target position
        public float MinimumDistance = 1f;

        [Header("Speed")]
        /// the movement speed of the character without booster - 角色移动速度
        public float SpeedBase = 5f;

        [MMReadOnly]
        /// the original speed value before changing state - 原始速度
        public float OriginalSpeed;
        
         protected CharacterMovement _characterMovement;
        protected int _numberOfJumps = 0;

        protected override void Initialization()
        {
            _characterMovement = this.gameObject.GetComponent<CharacterMovement>();
            // Captured only once here, so any change made to MovementSpeed after initialization is
            // overwritten when OnExitState restores this value.
            OriginalSpeed = _characterMovement.MovementSpeed;
        }

        public override void PerformAction()
        {
            Move();
        }
       

        /// <summary>
        /// Moves the associated character towards its brain's target
        /// 向目标方向移动
        /// </summary>
        protected virtual void Move()
        {
            if (_brain.Target == null)
            {
                return;
            }
            

            // Equal coordinates fall to the else branch and get -1, but the MinimumDistance check
            // below zeroes that axis whenever MinimumDistance is positive.
            if (this.transform.position.x < _brain.Target.position.x)
            {
                _characterMovement.SetHorizontalMovement(1f);
            }
            else
            {
                _characterMovement.SetHorizontalMovement(-1f);
            }

            if (this.transform.position.y < _brain.Target.position.y)
            {
                _characterMovement.SetVerticalMovement(1f);
            }
            else
            {
                _characterMovement.SetVerticalMovement(-1f);
            }

            // Example: with MinimumDistance 1, a character at x=3 and a target at x=3.6 first gets
            // +1, then 0 here, so it moves only vertically until y is close too.
            if (Mathf.Abs(this.transform.position.x - _brain.Target.position.x) < MinimumDistance)
            {
                _characterMovement.SetHorizontalMovement(0f);
                
            }
            if (Mathf.Abs(this.transform.position.y - _brain.Target.position.y) < MinimumDistance)
            {
                _characterMovement.SetVerticalMovement(0f);
                
            }
            
            
           
        }



        public override void OnEnterState()
        {
            base.OnEnterState();
            
            _characterMovement.MovementSpeed = SpeedBase; 
        }
        public override void OnExitState()
        {
            base.OnExitState();
            _characterMovement.MovementSpeed = OriginalSpeed;
            _characterMovement.SetHorizontalMovement(0f);
            _characterMovement.SetVerticalMovement(0f);
        }
    }
}

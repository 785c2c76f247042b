/*
 * Hands pursuit over to pathfinding components. On entering the state with a brain target, it
 * enables the AIPath, caps its speed at the character's original walk speed, points the
 * AIDestinationSetter at the target and switches the character to Walking. On exit it disables the
 * path follower, clears the target and zeroes movement. PerformAction is empty, so all motion in
 * this state comes from those components.
 */
using MoreMountains.Tools;
using Pathfinding;
using UnityEngine;

namespace MoreMountains.TopDownEngine
{
    [RequireComponent(typeof(CharacterMovement))]
    public class AIActionMoveTowardsTarget2DAStar : AIAction
    {
        [Header("执行---向目标移动")]
        /// the minimum distance at which we should stop moving when reaching a target position
        public float MinimumDistance = 1f;
        protected AIPath AIPath;
        protected AIDestinationSetter AIDestinationSetter;
        protected Character _character;

        protected CharacterMovement _characterMovement;
        protected int _numberOfJumps = 0;

        protected override void Initialization()
        {
            AIPath = this.GetComponent<AIPath>();
            AIDestinationSetter = this.GetComponent<AIDestinationSetter>();
            _character = this.GetComponent<Character>();
            _characterMovement = this.GetComponent<CharacterMovement>();
        }

        public override void PerformAction()
        {
        }
        public override void OnEnterState()
        {
            
            base.OnEnterState();
            // With no target, nothing is enabled and the character is left as it was.
            if (_brain.Target != null)
            {
                AIPath.enabled = true;
                AIPath.maxSpeed = _characterMovement.OriginalWalkSpeed;
                AIDestinationSetter.target = _brain.Target;
                _character.MovementState.ChangeState(CharacterStates.MovementStates.Walking); //change for walking speed
                // ForceMoving is set here and cleared in OnExitState, so it holds only while this
                // state is active.
                _characterMovement.ForceMoving = true; 
                
            }
            
        }
        public override void OnExitState()
        {
            base.OnExitState();
            AIPath.enabled = false;
            AIDestinationSetter.target = null;
            _characterMovement.ForceMoving = false; 
            _characterMovement.SetMovement(Vector2.zero); 

        }

    }
}

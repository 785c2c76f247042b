// Stand-in for the TopDownEngine controllers (TopDownController, TopDownController2D): they hold the
// movement the abilities set and move the transform with it (no physics, no collisions).
using UnityEngine;

namespace MoreMountains.TopDownEngine
{
    public class TopDownController : MonoBehaviour
    {
        /// <summary>When false, the controller does not apply its movement (charges and dashes move
        /// the character through MovePosition instead).</summary>
        public bool FreeMovement = true;

        /// <summary>The velocity (units per second) applied each FixedUpdate while FreeMovement is on.</summary>
        public Vector3 CurrentMovement { get; protected set; }
        /// <summary>The normalized direction of the current movement (zero when standing still).</summary>
        public Vector3 CurrentDirection { get; set; }
        public bool CollisionsActive { get; protected set; } = true;
        public bool IsKinematic { get; protected set; }
        public bool RigidbodyActive { get; protected set; } = true;

        public virtual void SetMovement(Vector3 movement)
        {
            CurrentMovement = movement;
            CurrentDirection = movement == Vector3.zero ? Vector3.zero : movement.normalized;
        }

        /// <summary>Moves the character straight to the given position.</summary>
        public virtual void MovePosition(Vector3 newPosition) => transform.position = newPosition;

        public virtual void CollisionsOn() => CollisionsActive = true;
        public virtual void CollisionsOff() => CollisionsActive = false;
        public virtual void SetKinematic(bool state) => IsKinematic = state;
        public virtual void RigidbodyOn() => RigidbodyActive = true;
        public virtual void RigidbodyOff() => RigidbodyActive = false;

        /// <summary>Stops the movement.</summary>
        public virtual void Reset()
        {
            CurrentMovement = Vector3.zero;
            CurrentDirection = Vector3.zero;
        }

        protected virtual void FixedUpdate()
        {
            if (!FreeMovement || IsKinematic || !RigidbodyActive || CurrentMovement == Vector3.zero) return;
            transform.position += CurrentMovement * Time.deltaTime;
        }
    }

    public class TopDownController2D : TopDownController
    {
        /// <summary>True while the character stands on special terrain (a "hole" tile): read by
        /// CharacterDebuff2D. With no physics to detect it, it is set by whoever knows.</summary>
        public bool OverHole { get; set; }
    }
}

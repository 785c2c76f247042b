/*
 * Follows a path through MMPathMovement and exposes a tunable PushForce value.
 */
using UnityEngine;
using MoreMountains.Tools;

namespace MoreMountains.TopDownEngine
{ 
    public class MovingPlatform3D : MMPathMovement
    {
        public float PushForce = 5f;
    }
}

using UnityEngine;
using MoreMountains.Tools;

namespace MoreMountains.TopDownEngine
{
    /// <summary>
    /// Add this to a platform or ground and, provided it has a collider (in 2D or 3D), 
    /// it will change the character's movement on contact.
    /// </summary>
    [AddComponentMenu("TopDown Engine/Environment/Surface Modifier")]
    public class SurfaceModifier : MonoBehaviour
    {
        /// Set a friction between 0.01 and 0.99 to get a slippery surface (close to 0 is very slippery, close to 1 is less slippery).\nOr set it above 1 to get a sticky surface. The higher the value, the stickier the surface.
        [MMInformation("Set a friction between 0.01 and 0.99 to get a slippery surface (close to 0 is very slippery, close to 1 is less slippery).\nOr set it above 1 to get a sticky surface. The higher the value, the stickier the surface.", MMInformationAttribute.InformationType.Info, false)]
        [Header("Friction")]
        public float Friction = 0f;

        /// Use these to add X or Y (or both) forces to any TopDownController that gets grounded on this surface. Adding a X force will create a treadmill (negative value > treadmill to the left, positive value > treadmill to the right). A positive y value will create a trampoline, a bouncy surface, or a jumper for example.
        [MMInformation("Use these to add X or Y (or both) forces to any TopDownController that gets grounded on this surface. Adding a X force will create a treadmill (negative value > treadmill to the left, positive value > treadmill to the right). A positive y value will create a trampoline, a bouncy surface, or a jumper for example.", MMInformationAttribute.InformationType.Info, false)]
        [Header("Force")]
        public Vector3 AddedForce = Vector3.zero;
    }
}

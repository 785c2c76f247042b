// Stand-in for MoreMountains Tools' static helpers: MMMaths, MMDebug.RayCast (hands on to the engine's
// Physics2D), MMColors, MMAnimatorExtensions and the GameObject extension MMGetComponentNoAlloc.
using System.Collections.Generic;
using UnityEngine;

namespace MoreMountains.Tools
{
    public static class MMMaths
    {
        /// <summary>Maps x from the range [A, B] onto [C, D].</summary>
        public static float Remap(float x, float A, float B, float C, float D) => C + (x - A) / (B - A) * (D - C);

        /// <summary>Each component drawn between the matching components of minimum and maximum.</summary>
        public static Vector3 RandomVector3(Vector3 minimum, Vector3 maximum) =>
            new Vector3(Random.Range(minimum.x, maximum.x), Random.Range(minimum.y, maximum.y), Random.Range(minimum.z, maximum.z));
    }

    public static class MMDebug
    {
        /// <summary>A 2D raycast on the given layers; the colour and drawGizmo only serve debug drawing.</summary>
        public static RaycastHit2D RayCast(Vector2 rayOriginPoint, Vector2 rayDirection, float rayDistance, LayerMask mask, Color color, bool drawGizmo = false)
        {
            if (drawGizmo) Debug.DrawRay(rayOriginPoint, rayDirection * rayDistance, color);
            return Physics2D.Raycast(rayOriginPoint, rayDirection, rayDistance, mask);
        }
    }

    public static class MMColors
    {
        public static readonly Color Red = new Color(1f, 0f, 0f);
        public static readonly Color Green = new Color(0f, 0.5f, 0f);
        public static readonly Color Gold = new Color(1f, 0.84f, 0f);
    }

    public static class MMAnimatorExtensions
    {
        /// <summary>Sets the bool parameter if the animator registered it in parameterList.</summary>
        public static void UpdateAnimatorBool(Animator animator, int parameter, bool value, HashSet<int> parameterList, bool performSanityCheck = true)
        {
            if (animator == null) return;
            if (!performSanityCheck || (parameterList != null && parameterList.Contains(parameter))) animator.SetBool(parameter, value);
        }
    }

    public static class MMGameObjectExtensions
    {
        public static T MMGetComponentNoAlloc<T>(this GameObject gameObject) => gameObject.GetComponent<T>();
    }
}

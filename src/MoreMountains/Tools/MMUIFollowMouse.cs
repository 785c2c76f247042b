/*
 * Every LateUpdate, converts the mouse's screen position into TargetCanvas's local rectangle space
 * through the canvas's world camera, then back into world space, and moves this object there;
 * TargetCanvas must be set before the first LateUpdate.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MoreMountains.Tools
{
	public class MMUIFollowMouse : MonoBehaviour
    {
        public Canvas TargetCanvas { get; set; }

        protected virtual void LateUpdate()
        {
            RectTransformUtility.ScreenPointToLocalPointInRectangle(TargetCanvas.transform as RectTransform,
                Input.mousePosition, TargetCanvas.worldCamera, out _newPosition);
            transform.position = TargetCanvas.transform.TransformPoint(_newPosition);
        }

        protected Vector2 _newPosition;
    }
}

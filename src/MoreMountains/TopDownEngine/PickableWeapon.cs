/*
 * Lets the player pick up this weapon with a button instead of on contact. Entering the trigger
 * stores the player and shows the pick-up button, and leaving hides the button again. A "PickUp"
 * game event picks the item only while the player is inside the trigger.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using MoreMountains.Tools;
using MoreMountains.Feedbacks;

namespace MoreMountains.TopDownEngine
{
    [AddComponentMenu("TopDown Engine/Items/Pickable Weapon")]
    public class PickableWeapon : PickableItem
    {
        public override void OnTriggerEnter2D(Collider2D collider)
        {
            // 检查进入触发器的对象是否是玩家
            if (collider.CompareTag("Player"))
            {
                // This reference stays after the player leaves, so isActive decides whether it may
                // be used.
                _collidingObject = collider.gameObject;
                isActive = true;
                UINotify.Get().SendNotification(UIEvent.UpdatePickUpButton, true);
            }
        }

        public void OnTriggerExit2D(Collider2D collider)
        {
            // 检查退出触发器的对象是否是玩家
            if (collider.CompareTag("Player"))
            {
                isActive = false;
                UINotify.Get().SendNotification(UIEvent.UpdatePickUpButton, false);
            }
        }
        public override void OnMMEvent(MMGameEvent gameEvent)
        {
            switch (gameEvent.EventName)
            {
                case "PickUp":
                    if (isActive) PickItem(_collidingObject);
                    break;
            }
        }
    }
}

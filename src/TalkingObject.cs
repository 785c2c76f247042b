/*
 * Lets the player interact with an object while standing in its trigger: entering or leaving shows
 * or hides the pickup button, and a Talking or PickUp game event calls the overridable Talking
 * only while the player is inside.
 */
using MoreMountains.Tools;
using UnityEngine;

public class TalkingObject : MonoBehaviour, MMEventListener<MMGameEvent>
{
	protected bool isActive;

	private void OnTriggerEnter2D(Collider2D collider)
	{
		if (collider.CompareTag("Player"))
		{
			isActive = true;
			Singleton<UINotify>.Get().SendNotification(UIEvent.UpdatePickUpButton, true);
		}
	}

	private void OnTriggerExit2D(Collider2D collider)
	{
		if (collider.CompareTag("Player"))
		{
			isActive = false;
			Singleton<UINotify>.Get().SendNotification(UIEvent.UpdatePickUpButton, false);
		}
	}

	public virtual void OnMMEvent(MMGameEvent gameEvent)
	{
		switch (gameEvent.EventName)
		{
		case "Talking":
		case "PickUp":
			if (isActive)
			{
				Talking();
			}
			break;
		}
	}

	protected virtual void Talking()
	{
	}

	protected virtual void OnEnable()
	{
		this.MMEventStartListening();
	}

	protected virtual void OnDisable()
	{
		this.MMEventStopListening();
	}
}

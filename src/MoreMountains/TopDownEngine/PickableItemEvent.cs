using MoreMountains.Tools;
using UnityEngine;

namespace MoreMountains.TopDownEngine
{
	/// <summary>
	/// An event identifying that an item has been picked by the associated picker
	/// </summary>
	public struct PickableItemEvent
	{		
		/// <summary>
		/// A single static instance is reused for every trigger. Its fields are overwritten each
		/// time, so none of it survives between triggers.
		/// </summary>
		static PickableItemEvent e;
		public GameObject Picker;
		public PickableItem PickedItem;
		public PickableItemEvent(PickableItem pickedItem, GameObject picker)
		{
			Picker = picker;
			PickedItem = pickedItem;
		}
		/// <summary>
		/// Goes through the shared instance, not the constructor, so triggering allocates no new
		/// event.
		/// </summary>
		public static void Trigger(PickableItem pickedItem, GameObject picker)
		{
			e.Picker = picker;
			e.PickedItem = pickedItem;
			MMEventManager.TriggerEvent(e);
		}
	}
}

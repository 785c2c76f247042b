using MoreMountains.Tools;
using UnityEngine;
using UnityEngine.Events;

namespace MoreMountains.TopDownEngine
{
	/// <summary>
	/// A pickable item that triggers an event when picked
	/// </summary>
	[AddComponentMenu("TopDown Engine/Items/Pickable Action")]
	public class PickableAction : PickableItem
	{
		public UnityEvent PickEvent;
		
		/// <summary>
		/// What happens when the player pickes the item
		/// </summary>
		protected override void Pick(GameObject picker)
		{
			base.Pick(picker);
			// Fires after base.Pick. The null-conditional skips the call when the event field is
			// null.
			PickEvent?.Invoke();
		}
	}
}

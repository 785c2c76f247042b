using MoreMountains.InventoryEngine;
using MoreMountains.Tools;
using UnityEngine;

namespace MoreMountains.TopDownEngine
{
	public class InventoryPickableItem : ItemPicker
	{				
		public AudioClip PickSfx;
		public GameObject Effect;
		/// <summary>
		/// On pick success, we also play the pick effects
		/// </summary>

		protected override void PickSuccess()
		{
			base.PickSuccess();
			Effects();
		}

		/// <summary>
		/// Only plays feedback in play mode. Each part is skipped when its field is left empty.
		/// </summary>
		protected virtual void Effects()
		{
			// the following sections are for visuals only.			
			if (!Application.isPlaying)
			{
				return;
			}

			if (PickSfx != null)
			{
				MMPersistentSingleton<SoundManager>.Instance.PlaySound(PickSfx, transform.position);	
			}

			if (Effect != null)
			{
				// Spawned with no parent, so the effect stays in the scene after the picked item
				// goes away.
				Instantiate(Effect, transform.position, transform.rotation);	
			}
		}
	}	
}

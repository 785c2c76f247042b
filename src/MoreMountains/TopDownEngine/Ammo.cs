using UnityEngine;
using MoreMountains.Tools;

namespace MoreMountains.TopDownEngine
{
	/// <summary>
	/// Add this component to an object to be able to pick it and get some ammo
	/// </summary>
	[AddComponentMenu("TopDown Engine/Items/Ammo")]
	public class Ammo : PickableItem
	{
		/// whether or not ammo that's picked is full amount
		public bool FullAmmo;

		// private
		protected CharacterHandleWeapon characterHandleWeapon;

		/// <summary>
		/// On Start(), grabs its weapon handling component
		/// </summary>
		protected override void Start()
		{
			// we grab the component to refill ammo on pick
			base.Start();
			// The weapon handler is cached once from _target. When it is missing, Update skips
			// base.Update and CheckIfPickable refuses the pickup.
			characterHandleWeapon = _target.GetComponent<CharacterHandleWeapon>();
		}

		/// <summary>
		/// Every frame, we check if the object can be picked
		/// </summary>
		protected override void Update()
		{
			if (characterHandleWeapon)
			{
				base.Update();	
			}
		}

		/// <summary>
		/// Can the ammo get picked or not ?
		/// </summary>
		/// <returns></returns>
		protected override bool CheckIfPickable()
		{
			if (characterHandleWeapon == null)
			{
				return false;	
			}               
			if (_itemPicker != null)
			{
				if (!_itemPicker.Pickable())
				{
					return false;
				}
			}			
			return true;
		}

		/// <summary>
		/// When the item is picked, we refill some ammo
		/// </summary>
		protected override void Pick(GameObject picker)
		{
			// Picking while a melee weapon is held changes nothing here.
			if (characterHandleWeapon.CurrentMeleeWeapon != null)
			{
				return;
			}
			// FullAmmo passes 0.5f to FillAmmo and the other branch passes 0.12f.
			if (FullAmmo)
			{
				characterHandleWeapon.CurrentWeapon.WeaponAmmo.FillAmmo(0.5f);
			}
			else
			{
				characterHandleWeapon.CurrentWeapon.WeaponAmmo.FillAmmo(0.12f);
			}

			// The NoAmmo object is hidden once ammo has been added.
			if (characterHandleWeapon.NoAmmo.activeSelf)
			{
				characterHandleWeapon.NoAmmo.SetActive(false);
			}
		}
	}
}

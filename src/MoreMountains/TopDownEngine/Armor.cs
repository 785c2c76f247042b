using UnityEngine;

namespace MoreMountains.TopDownEngine
{
	/// <summary>
	/// Armor pickups, when picked by the player, give a certain amount of armor
	/// </summary>
	[AddComponentMenu("TopDown Engine/Items/Armor")]
	public class Armor : PickableItem
	{
		/// the armor bonus the item will add when picked
		public int ArmorBonus;
		public GameObject FxExplosion;

		// private
		protected Health characterHealth;

		/// <summary>
		/// On Start(), grabs its health component
		/// </summary>
		protected override void Start()
		{
			// we grab the component to add armor on pick
			base.Start();
			// Armor goes to the Health cached from _target at Start, not to the picker argument.
			characterHealth = _target.GetComponent<Health>();
		}
		
		/// <summary>
		/// When the item is picked, we add some armor
		/// </summary>
		protected override void Pick(GameObject picker)
		{
			// There is no CheckIfPickable override, so, unlike Aid, this does not check current
			// armor before picking.
			if (characterHealth != null)
			{
				characterHealth.GetArmor(ArmorBonus);
				Singleton<UINotify>.Get().SendNotification(UIEvent.PlayPickShieldFx);
				Singleton<FxManager>.Get().SpawnFx(FxExplosion,_target.position);
			}
		}
	}
}

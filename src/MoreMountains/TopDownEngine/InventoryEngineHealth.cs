using UnityEngine;
using MoreMountains.Tools;

namespace MoreMountains.TopDownEngine
{
	/// <summary>
	/// Add this class to a new scriptable object inherited from InventoryItem to setup a health item
	/// </summary>
	[System.Serializable]
	[CreateAssetMenu(fileName="InventoryEngineHealth", menuName="MoreMountains/TopDownEngine/InventoryEngineHealth", order=1)]
	public class InventoryEngineHealth : InventoryEngine.InventoryItem 
	{
		/// the amount of health to add when using this item
		[Header("Health")]
		[MMInformation("Here you need specify the amount of health gained when using this item.",MMInformationAttribute.InformationType.Info,false)]

		
		public int HealthBonus;

		/// <summary>
		/// What happens when the object gets used
		/// </summary>
		public override bool Use()
		{

			// base.Use() runs before the owner check, so whatever it does still happens when this
			// method returns false.
			base.Use();
			if (TargetInventory.Owner == null)
			{
				// if we don't have an owner, we do nothing and exit
				return false;
			}

			// HealthBonus goes to the owner's Health component. An owner without Health makes Use
			// return false and nothing is added.
			Health characterHealth = TargetInventory.Owner.GetComponent<Health>();
			if (characterHealth != null)
			{
				// we add health to the player's character
				characterHealth.AddHealth(HealthBonus);
				return true;
			}
			// if this isn't a character, we do nothing and exit
			return false;
		}
	}
}

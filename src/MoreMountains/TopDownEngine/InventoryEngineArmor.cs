using UnityEngine;
using MoreMountains.Tools;

namespace MoreMountains.TopDownEngine
{
	/// <summary>
	/// Add this class to a new scriptable object inherited from InventoryItem to setup an armor item
	/// </summary>
	[System.Serializable]
	[CreateAssetMenu(fileName="InventoryEngineArmor", menuName="MoreMountains/TopDownEngine/InventoryEngineArmor", order=1)]
	public class InventoryEngineArmor : InventoryEngine.InventoryItem 
	{
		/// the amount of health to add when using this item
		[Header("Armor")]
		[MMInformation("Here you need specify the amount of health gained when using this item.",MMInformationAttribute.InformationType.Info,false)]

				
		public int ArmorBonus;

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

			// The bonus goes to the owner's Health component as armor. An owner without one makes
			// Use return false.
			Health characterHealth = TargetInventory.Owner.GetComponent<Health>();
			if (characterHealth != null)
			{
				// we add armor to the player's character
				characterHealth.GetArmor(ArmorBonus);
				return true;
			}
			// if this isn't a character, we do nothing and exit
			return false;
		}
	}
}

using UnityEngine;

namespace MoreMountains.TopDownEngine
{
	/// <summary>
	/// Aid bottles when picked by the player restore a certain amount of health points
	/// 
	/// use it for example for health potions
	/// </summary>
	[AddComponentMenu("TopDown Engine/Items/Aid")]
	public class Aid : PickableItem
	{
		/// the health bonus the aid item will add when picked
		public int HealthBonus;
		public GameObject FxExplosion;

		// private
		protected Health characterHealth;

		/// <summary>
		/// On Start(), grabs its health component
		/// </summary>
		protected override void Start()
		{
			// we grab the component to restore health on use
			base.Start();
			// Health is cached once, from _target rather than from the picker passed to Pick. A
			// null result keeps the item unpickable for its whole life.
			characterHealth = _target.GetComponent<Health>();
		}

		/// <summary>
		/// Every frame, we check for autoabsorb
		/// </summary>
		protected override void Update()
		{
			// Without a cached Health, base.Update never runs, so neither absorb nor pick handling
			// happens.
			if (characterHealth)
			{
				// we pull the item towards the player only if the player isn't at max health
				AutoAbsorb = characterHealth.CurrentHealth < characterHealth.MaximumHealth;	
				base.Update();	
			}
		}

		/// <summary>
		/// Can the aid item get picked or not ?
		/// </summary>
		/// <returns></returns>
		protected override bool CheckIfPickable()
		{
			if (characterHealth == null)
			{
				return false;	
			}  

			// Full health blocks the pickup, so the item stays in the world until it is needed.
			if (characterHealth.CurrentHealth >= characterHealth.MaximumHealth)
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
		/// When the item is picked, we restore some health
		/// </summary>
		protected override void Pick(GameObject picker)
		{
			// Health is checked again because this runs separately from CheckIfPickable. base.Pick
			// is not called.
			if (characterHealth && characterHealth.CurrentHealth < characterHealth.MaximumHealth)
			{
				characterHealth.AddHealth(HealthBonus);
				Singleton<UINotify>.Get().SendNotification(UIEvent.PlayPickHpFx);
				Singleton<FxManager>.Get().SpawnFx(FxExplosion,_target.position);
			}
		}
	}
}

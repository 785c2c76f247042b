using UnityEngine;

namespace MoreMountains.TopDownEngine
{
	/// <summary>
	/// coin
	/// </summary>
	[AddComponentMenu("TopDown Engine/Items/Coin")]
	public class Coin : PickableItem
	{
		/// the points to add when hit by the player
		public int PointsToAdd = 10;
		
		/// <summary>
		/// Empty override, so picking a coin runs none of the base Pick logic here.
		/// </summary>
		protected override void Pick(GameObject picker)
		{
			
		}
	}
}

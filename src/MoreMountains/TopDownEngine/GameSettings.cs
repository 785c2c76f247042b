/*
 * Serializable aim-assist and bloom flags that GameManager saves and loads.
 */
using UnityEngine;

namespace MoreMountains.TopDownEngine
{
	[System.Serializable]
	public class GameSettings
	{
		public bool AimAssist = true;
		public bool Bloom = true;

	}
}

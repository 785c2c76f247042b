namespace MoreMountains.Tools
{
	/// <summary>
	/// A serializable container class used to save and load achievements for this list
	/// </summary>
	[System.Serializable]
	public class SerializedMMAchievementManager 
	{
		/// <summary>
		/// Holds the achievements as a plain array for saving and loading.
		/// </summary>
		public SerializedMMAchievement[] Achievements;
	}
}

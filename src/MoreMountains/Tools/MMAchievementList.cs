using UnityEngine;
using System.Collections.Generic;

namespace MoreMountains.Tools
{
	/// <summary>
	/// A list of achievements, used mainly on startup
	/// </summary>
	[CreateAssetMenu(fileName = "AchievementList", menuName="MoreMountains/Achievement List")]
	public class MMAchievementList : ScriptableObject
	{
		public List<MMAchievement> Achievements;
		/// the name of the lists for things like achievements, local saves, etc
		public string AchievementsListID = "AchievementsList";
		
		/// <summary>
		/// Resets all progress on all achievements in that list
		/// </summary>
		public virtual void ResetAchievements()
		{
			Debug.LogFormat("Reset Achievements");
			// AchievementsListID selects which saved list is reset, so lists with different IDs
			// keep their progress.
			MMAchievementManager.ResetAchievements(AchievementsListID);
		}	
	}	
}

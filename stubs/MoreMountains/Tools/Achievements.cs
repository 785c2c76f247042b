// Stand-in for MoreMountains Tools' achievements: the achievement records and the manager's reset of a
// saved list (the MMSaveLoadManager file <listID>.achievements in folder MMAchievements).
using System;

namespace MoreMountains.Tools
{
    [Serializable]
    public class MMAchievement
    {
        public string AchievementID;
        public bool UnlockedStatus;
    }

    [Serializable]
    public class SerializedMMAchievement
    {
        public string AchievementID;
        public bool UnlockedStatus;
    }

    public static class MMAchievementManager
    {
        const string SaveFolderName = "MMAchievements/";
        const string SaveFileExtension = ".achievements";

        public static void ResetAchievements(string listID)
        {
            MMSaveLoadManager.DeleteSave(listID + SaveFileExtension, SaveFolderName);
        }
    }
}

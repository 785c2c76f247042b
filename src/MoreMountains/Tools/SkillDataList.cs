/*
 * A ScriptableObject asset holding the SkillData entries and an ID string; SkillManager loads it
 * from Resources and copies the list.
 */
using System.Collections.Generic;
using UnityEngine;
using MoreMountains.TopDownEngine;

namespace MoreMountains.Tools
{
    /// <summary>
    /// Skill Data SO List
    /// </summary>
    [CreateAssetMenu(fileName = "SkillDataList", menuName = "MoreMountains/Skill Data List")]
    public class SkillDataList : ScriptableObject
    {
        public List<SkillData> SkillDatas;
        public string SkillListID = "SkillDataList";
    }
}

/*
 * A ScriptableObject asset holding the EnemyData entries and an ID string; EnemyManager loads it
 * from Resources and copies the list.
 */
using System.Collections.Generic;
using UnityEngine;
using MoreMountains.TopDownEngine;

namespace MoreMountains.Tools
{
    /// <summary>
    /// Enemy Data SO List
    /// </summary>
    [CreateAssetMenu(fileName = "EnemyDataList", menuName = "MoreMountains/Enemy Data List")]
    public class EnemyDataList : ScriptableObject
    {
        public List<EnemyData> EnemyDatas;
        public string EnemyListID = "EnemyDataList";
    }
}

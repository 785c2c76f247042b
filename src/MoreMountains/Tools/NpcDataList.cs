/*
 * A ScriptableObject asset holding the NpcData entries and an ID string; NpcManager loads it from
 * Resources and copies the list.
 */
using System.Collections.Generic;
using UnityEngine;
using MoreMountains.TopDownEngine;

namespace MoreMountains.Tools
{
    /// <summary>
    /// Npc SO List
    /// </summary>
    [CreateAssetMenu(fileName = "NpcDataList", menuName = "MoreMountains/Npc Data List")]
    public class NpcDataList : ScriptableObject
    {
        public List<NpcData> NpcDatas;
        public string NpcListID = "NpcDataList";
    }
}

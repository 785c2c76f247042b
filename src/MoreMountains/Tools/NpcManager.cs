/*
 * Loads NPC definitions once from a Resources asset into a static list and looks them up either by
 * one-based position or by Name. Start triggers the load, but the static LoadDataList can be
 * called directly; the getters need it to have run first, or the list is null.
 */
using System.Collections.Generic;
using UnityEngine;
using MoreMountains.TopDownEngine;
using MoreMountains.InventoryEngine;
using UnityEngine.SceneManagement;

namespace MoreMountains.Tools
{
    /// <summary>
    /// Npc数据管理器
    /// </summary>
    [ExecuteAlways]
    public class NpcManager : Singleton<NpcManager>
    {
        const string _npcDataFileName = "Data/data_npc_all"; //文件路径（Resources目录下相对路径）

        public static List<NpcData> NpcDataList { get; private set; } //Npc列表

        /// <summary>
        /// On Start, loads the npc data list
        /// </summary>
        public void Start()
        {
            LoadDataList();
        }

        public static void LoadDataList()
        {
            if (NpcDataList == null)
            {
                NpcDataList = new List<NpcData>();

                NpcDataList _data = Resources.Load<NpcDataList>(_npcDataFileName); //根据文件路径加载Npc数据
                NpcDataList.AddRange(_data.NpcDatas);
            }
        }

        public static NpcData GetNpcData(int index)
        {
            // One-based: index 1 returns the first entry, and 0 throws.
            return NpcDataList[index - 1];
        }

        public static NpcData GetNpcData(string searchedName)
        {
            for (int i = 0; i < NpcDataList.Count; i++)
            {
                // Compares Name with an exact, case-sensitive string match; the first match wins
                // and no match returns null.
                if (NpcDataList[i].Name == searchedName)
                {
                    return NpcDataList[i];
                }
            }

            return null; 
        }
    }
}

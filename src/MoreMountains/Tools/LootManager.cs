/*
 * Loads loot item definitions once from a Resources asset, together with two saved integer lists
 * from ES3: unlocked wiki indexes and per-loot counts. Definitions are found by one-based index or
 * by ItemID. UnlockWiki saves immediately, while AddLoot only changes memory until Save writes the
 * counts under "LootCount".
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using MoreMountains.InventoryEngine;
using UnityEngine.SceneManagement;
using System;

namespace MoreMountains.Tools
{
    /// <summary>
    /// 碎片管理器
    /// </summary>
    [ExecuteAlways]
    public class LootManager : Singleton<LootManager>
    {
        const string _lootDataFileName = "Data/data_loot_all"; //文件路径（Resources目录下相对路径）
        public static List<int> lootWikiList; // 解锁碎片列表
        public static List<int> lootList; // 获得碎片列表

        public static List<BaseItem> LootDataList { get; private set; } //碎片列表

        /// <summary>
        /// On Start, loads the loot data list
        /// </summary>
        public void Start()
        {
            LoadDataList();
        }

        public static void LoadDataList()
        {
            if (LootDataList == null)
            {
                LootDataList = new List<BaseItem>();

                LootDataList _data = Resources.Load<LootDataList>(_lootDataFileName); //根据文件路径加载碎片数据
                LootDataList.AddRange(_data.LootDatas);

                lootWikiList = new List<int>(ES3.Load<int[]>("LootWikiList"));
                // The counts list has the length of the saved array; AddLoot cannot grow it.
                lootList = new List<int>(ES3.Load<int[]>("LootCount"));
            }
        }

        /// <summary>
        /// 根据Index提取数据
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public static BaseItem GetLootData(int index)
        {
            // One-based: index 1 returns the first entry, and 0 throws.
            return LootDataList[index - 1];
        }

        /// <summary>
        /// 搜索查找数据
        /// </summary>
        /// <param name="searchedName"></param>
        /// <returns></returns>
        public static BaseItem GetLootData(string searchedName)
        {
            for (int i = 0; i < LootDataList.Count; i++)
            {
                if (LootDataList[i].ItemID == searchedName)
                {
                    // Returns the first entry whose ItemID matches, so a later duplicate ID is
                    // never reached.
                    return LootDataList[i];
                }
            }

            return null; //当前列表中不存在
        }

		// 解锁图鉴（获得时解锁）
		public static void UnlockWiki(int index)
        {
            if (!lootWikiList.Contains(index))
            {
                lootWikiList.Add(index);
                ES3.Save("LootWikiList", lootWikiList.ToArray());
            }
		}

		// 增加碎片
		public static void AddLoot(int index, int count)
		{
			// Uses the index as given, with no -1 shift as in GetLootData, and throws if it is
			// beyond the saved count array. Nothing is persisted here.
			lootList[index] += count;
		}

		// 存储碎片
		public static void Save()
		{
			// Writes the whole count list as an array, overwriting the previous save.
			ES3.Save("LootCount", lootList.ToArray());
		}
	}
}

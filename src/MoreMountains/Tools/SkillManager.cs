/*
 * Loads skill definitions once from Resources and splits the first 39 by Class into two pools,
 * with saved offer, wiki and level data read from ES3. The random draws take from these pools but
 * exclude the skill encoded in CurSkill1Id or CurSkill2Id; each stored id is ItemID - 1.
 * RandomSkillContent builds the six-entry offer list, and RandomSkillId later replaces a single
 * slot in it, so the list must exist first. UnlockWiki saves at once, while SkillLv changes
 * persist only through Save.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using MoreMountains.TopDownEngine;
using MoreMountains.InventoryEngine;
using UnityEngine.SceneManagement;
using System;

namespace MoreMountains.Tools
{
    /// <summary>
    /// 技能数据管理器
    /// </summary>
    [ExecuteAlways]
    public class SkillManager : Singleton<SkillManager>
    {
        const string _dataFileName = "Data/data_skill_all"; //文件路径（Resources目录下相对路径）

        /// <summary>
        /// The equipped skills as 1-based SkillDataList indexes packed with their level,
        /// 39 * (lv - 1) + ItemID; -1 means no skill is equipped. The draws below use ItemID - 1.
        /// </summary>
        public static int CurSkill1Id = -1;
        /// <summary>
        /// Uses the same packing as CurSkill1Id, and is checked by RandomSkill2Id.
        /// </summary>
        public static int CurSkill2Id = -1;
        /// <summary>
        /// Holds zero-based skill ids (ItemID - 1). It is loaded from "SkillList" and rebuilt by
        /// RandomSkillContent.
        /// </summary>
        public static List<int> RandomSkillList;
        // 技能列表变化
        public static bool refreshSkillList = false;
        // 图鉴信息
        public static List<int> skillWikiList;
        /// <summary>
        /// Loaded as-is from "SkillLv"; its length is whatever was saved.
        /// </summary>
        public static int[] SkillLv;

        public static List<SkillData> SkillDataList { get; private set; } //技能列表
        public static List<SkillData> SkillData1List { get; private set; } //武器上技能列表
        public static List<SkillData> SkillData2List { get; private set; } //魔法师技能列表
        /// <summary>
        /// On Start, loads the skill data list
        /// </summary>
        public void Start()
        {
            LoadDataList();
        }

        public static void LoadDataList()
        {
            if (SkillDataList == null)
            {
                SkillDataList = new List<SkillData>();
                SkillData1List = new List<SkillData>();
                SkillData2List = new List<SkillData>();

                SkillDataList _data = (SkillDataList)Resources.Load(_dataFileName); //根据文件路径加载技能数据
                for (int i = 0; i < _data.SkillDatas.Count; i++)
                {
                    SkillDataList.Add(_data.SkillDatas[i]);
                    // Only the first 39 entries, one level's worth, go into the class pools. Later
                    // entries are reachable only through SkillDataList.
                    if (i < 39)
                    {
                        // Class 1 goes to the first pool and every other Class value goes to the
                        // second.
                        if (_data.SkillDatas[i].Class == 1)
                        {
                            SkillData1List.Add(_data.SkillDatas[i]);
                        }
                        else
                        {
                            SkillData2List.Add(_data.SkillDatas[i]);
                        }
                    }
                }

                // Restores the last offered ids, so the offer survives a reload without a new
                // draw.
                RandomSkillList = new List<int>(ES3.Load<int[]>("SkillList"));
                // 加载技能图鉴
                skillWikiList = new List<int>(ES3.Load<int[]>("SkillWikiList"));
                // 加载强化等级
                SkillLv = ES3.Load<int[]>("SkillLv");
            }
        }

        /// <summary>
        /// 根据序号搜索技能
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public static SkillData GetSkillListData(int index)
        {
            // One-based: index 1 returns the first entry.
            return SkillDataList[index - 1];
        }

        /// <summary>
        /// 根据序号搜索技能
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public static SkillData GetSkillList1Data(int index)
        {
            // Matches ItemID against index + 1, so it takes a zero-based id like those in
            // RandomSkillList. List.Find returns null when nothing matches.
            return SkillData1List.Find(skillData => skillData.ItemID == index+1);
        }

        /// <summary>
        /// 根据序号搜索魔法师技能
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public static SkillData GetSkillList2Data(int index)
        {
            return SkillData2List.Find(skillData => skillData.ItemID == index+1);
        }

        public static List<int> RandomSkillContent()
        {
            // 通知droplist刷新
            refreshSkillList = true;
            RandomSkillList = new List<int>();
            // Draws until it has six distinct ids, none the equipped skill. SkillData1List needs
            // at least six other distinct ids, or the loop never ends.
            while (RandomSkillList.Count < 6)
            {
                // Subtracting 1 makes the id zero-based, matching the unpacked equipped id below.
                int skillId = SkillData1List[UnityEngine.Random.Range(0, SkillData1List.Count)].ItemID - 1;
                // Example: level 2 with ItemID 5 packs to 44, and (44 - 1) % 39 = 4, so skill id 4
                // is excluded. With CurSkill1Id at -1, (-2) % 39 is -2 in C#, which matches no id,
                // so nothing is excluded.
                if ((CurSkill1Id - 1) % 39 != skillId && !RandomSkillList.Contains(skillId))
                {
                    RandomSkillList.Add(skillId);
                }
            }
            return RandomSkillList;
        }

        /// <summary>
        /// 随机单个技能
        /// </summary>
        /// <param name="index"></param>
        public static int RandomSkillId(int index)
        {
            int skillId;
            do
            {
                // Redraws until the id is neither the equipped skill nor already in the offer, so
                // the pool needs an id outside those seven.
                skillId = SkillData1List[UnityEngine.Random.Range(0, SkillData1List.Count)].ItemID - 1;
            }
            while ((CurSkill1Id - 1) % 39 == skillId || RandomSkillList.Contains(skillId));
            // Overwrites the given slot in place; the index must already exist in RandomSkillList.
            RandomSkillList[index] = skillId;
            return skillId;
        }

        /// <summary>
        /// 随机魔法师技能
        /// </summary>
        /// <returns></returns>
        public static int RandomSkill2Id()
        {
            int index;
            int skillId;
            do
            {
                // Draws a position in the second pool and keeps it, so the Quality check below
                // tests the same entry.
                index = UnityEngine.Random.Range(0, SkillData2List.Count);
                skillId = SkillData2List[index].ItemID - 1;
            } while ((CurSkill2Id - 1) % 39 == skillId || SkillData2List[index].Quality != 5);
            return skillId;
        }

        // 解锁图鉴（获得时解锁）
        public static void UnlockWiki(int index)
        {
            if (!skillWikiList.Contains(index))
            {
                skillWikiList.Add(index);
                ES3.Save("SkillWikiList", skillWikiList.ToArray());
            }
        }

        // 存储强化值
        public static void Save()
        {
            ES3.Save("SkillLv", SkillLv);
        }
    }
}

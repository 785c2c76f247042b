/*
 * Holds two kinds of enemy state: the static EnemyData list and wiki-unlock list, which are loaded
 * once from Resources and ES3, and a per-instance list of enemies currently in play. Enemies are
 * added and removed through AddEnemy and RemoveEnemey, and GetRandomEnemy picks one of them.
 * UnlockWiki records each enemy index once and saves the whole list immediately.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using MoreMountains.TopDownEngine;

namespace MoreMountains.Tools
{
    /// <summary>
    /// 敌人数据管理器
    /// </summary>
    [ExecuteAlways]
    public class EnemyManager : Singleton<EnemyManager>
    {
        const string _enemyDataFileName = "Data/data_enemy_all"; //文件路径（R目录下相对路径）

		public List<Character> EnemyList = new List<Character>(); 
        public static List<int> enemyWikiList;

        public static List<EnemyData> EnemyDataList { get; private set; } //敌人列表

        /// <summary>
        /// On Start, loads the enemy data list
        /// </summary>
        public void Start()
        {
            LoadDataList();
            // The live list is cleared on Start, while the static data and wiki lists survive
            // because LoadDataList skips them once loaded.
            EnemyList.Clear(); //防止因场景切换而不恰当保留了敌人
        }

        public static void LoadDataList()
        {
            if (EnemyDataList == null)
            {
                EnemyDataList = new List<EnemyData>();

                EnemyDataList _data = (EnemyDataList)Resources.Load(_enemyDataFileName); //根据文件路径加载敌人数据
                EnemyDataList.AddRange(_data.EnemyDatas);

                // Reads the saved unlocked indexes as an array under "EnemyWikiList" and wraps
                // them in a List so UnlockWiki can append.
                enemyWikiList = new List<int>(ES3.Load<int[]>("EnemyWikiList"));
            }
        }

		//增加单个敌人
		public void AddEnemy(Character t)
		{
			EnemyList.Add(t);
		}
		//移除单个敌人
		public void RemoveEnemey(Character t)
		{
			EnemyList.Remove(t);
		}
		//找到场上是否存在
		public bool ContainsEnemy()
		{
			return (EnemyList.Count > 0);
		}
		//获取随机一个存在的敌人
		public Character GetRandomEnemy()
		{
			if (ContainsEnemy())
			{
				// The integer Random.Range excludes its upper bound, so with 3 enemies it returns
				// 0, 1 or 2.
				return EnemyList[Random.Range(0, EnemyList.Count)];
			}
			else
			{
				return null;
			}
		}

		// 解锁图鉴（获得时解锁）
		public static void UnlockWiki(int index)
        {
            // Duplicates are skipped, so the ES3 write happens only when a new index is added.
            if (!enemyWikiList.Contains(index))
            {
                enemyWikiList.Add(index);
                ES3.Save("EnemyWikiList", enemyWikiList.ToArray());
            }
		}
	}
}

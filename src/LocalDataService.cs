/*
 * Turns static data tables into plain arrays and lookups. The enemy index and ratio tables are
 * read in full through LocalDataDAO.GetAllObjects and flattened row by row into arrays of 28
 * values in a fixed column order, so consumers find a column by its position rather than its name.
 * Talk tables for thirteen NPCs are loaded into a map keyed 1 to 13. GetStTalkingByIndex filters
 * talk rows from the copy held by Singleton<DataManager> instead of querying again. All methods
 * are static and none uses the MonoBehaviour instance.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 静态数据获取
/// </summary>
public class LocalDataService : MonoBehaviour {
    /// <summary>
    /// 获取StEnemyIndex_1数据
    /// </summary>
    public static int[][] GetStEnemyIndex1()
    {
        // Rows keep the order the query returns them in, with no sorting; datas must be non-null,
        // because a null result throws on Length.
        var datas = LocalDataDAO.GetAllObjects<StEnemyIndex_1>();

        // One inner array per table row: a table of 10 rows gives an outer array of length 10.
        int[][] enemyIndex = new int[datas.Length][];
        for (int i = 0; i < enemyIndex.Length; i++)
        {
            // Fills eight single-enemy columns in the order enemy2, enemy5, enemy7, enemy9,
            // enemy15, enemy4, enemy6, enemy13, then five random groups of four, 28 entries in
            // all: position 8 is rand1_1 and position 27 is rand5_4. Reordering these lines
            // changes what every consumer reads at each position.
            List<int> enemyIndexList = new List<int>();
            enemyIndexList.Add(datas[i].enemy2);
            enemyIndexList.Add(datas[i].enemy5);
            enemyIndexList.Add(datas[i].enemy7); 
	        enemyIndexList.Add(datas[i].enemy9); 
	        enemyIndexList.Add(datas[i].enemy15); 
	        enemyIndexList.Add(datas[i].enemy4); 
	        enemyIndexList.Add(datas[i].enemy6); 
	        enemyIndexList.Add(datas[i].enemy13); 
	        enemyIndexList.Add(datas[i].rand1_1); 
	        enemyIndexList.Add(datas[i].rand1_2); 
	        enemyIndexList.Add(datas[i].rand1_3); 
	        enemyIndexList.Add(datas[i].rand1_4); 
	        enemyIndexList.Add(datas[i].rand2_1); 
	        enemyIndexList.Add(datas[i].rand2_2); 
	        enemyIndexList.Add(datas[i].rand2_3); 
	        enemyIndexList.Add(datas[i].rand2_4); 
	        enemyIndexList.Add(datas[i].rand3_1); 
	        enemyIndexList.Add(datas[i].rand3_2); 
	        enemyIndexList.Add(datas[i].rand3_3); 
	        enemyIndexList.Add(datas[i].rand3_4); 
	        enemyIndexList.Add(datas[i].rand4_1); 
	        enemyIndexList.Add(datas[i].rand4_2); 
	        enemyIndexList.Add(datas[i].rand4_3); 
	        enemyIndexList.Add(datas[i].rand4_4); 
	        enemyIndexList.Add(datas[i].rand5_1); 
	        enemyIndexList.Add(datas[i].rand5_2); 
	        enemyIndexList.Add(datas[i].rand5_3); 
	        enemyIndexList.Add(datas[i].rand5_4); 



            enemyIndex[i] = enemyIndexList.ToArray();
        }

        return enemyIndex;

    }

    /// <summary>
    /// 获取StEnemyIndex_2数据
    /// </summary>
    public static int[][] GetStEnemyIndex2()
    {
        // Same 28-position layout as GetStEnemyIndex1, read from the second index table; both
        // methods must keep the same order so that a position means the same column.
        var datas = LocalDataDAO.GetAllObjects<StEnemyIndex_2>();

        int[][] enemyIndex = new int[datas.Length][];
        for (int i = 0; i < enemyIndex.Length; i++)
        {
            // The column sequence here must match GetStEnemyIndex1 entry for entry.
            List<int> enemyIndexList = new List<int>();
            enemyIndexList.Add(datas[i].enemy2);
            enemyIndexList.Add(datas[i].enemy5);
            enemyIndexList.Add(datas[i].enemy7); 
	        enemyIndexList.Add(datas[i].enemy9); 
	        enemyIndexList.Add(datas[i].enemy15); 
	        enemyIndexList.Add(datas[i].enemy4); 
	        enemyIndexList.Add(datas[i].enemy6); 
	        enemyIndexList.Add(datas[i].enemy13); 
	        enemyIndexList.Add(datas[i].rand1_1); 
	        enemyIndexList.Add(datas[i].rand1_2); 
	        enemyIndexList.Add(datas[i].rand1_3); 
	        enemyIndexList.Add(datas[i].rand1_4); 
	        enemyIndexList.Add(datas[i].rand2_1); 
	        enemyIndexList.Add(datas[i].rand2_2); 
	        enemyIndexList.Add(datas[i].rand2_3); 
	        enemyIndexList.Add(datas[i].rand2_4); 
	        enemyIndexList.Add(datas[i].rand3_1); 
	        enemyIndexList.Add(datas[i].rand3_2); 
	        enemyIndexList.Add(datas[i].rand3_3); 
	        enemyIndexList.Add(datas[i].rand3_4); 
	        enemyIndexList.Add(datas[i].rand4_1); 
	        enemyIndexList.Add(datas[i].rand4_2); 
	        enemyIndexList.Add(datas[i].rand4_3); 
	        enemyIndexList.Add(datas[i].rand4_4); 
	        enemyIndexList.Add(datas[i].rand5_1); 
	        enemyIndexList.Add(datas[i].rand5_2); 
	        enemyIndexList.Add(datas[i].rand5_3); 
	        enemyIndexList.Add(datas[i].rand5_4); 



            enemyIndex[i] = enemyIndexList.ToArray();
        }

        return enemyIndex;

    }

    /// <summary>
    /// 获取StEnemyRatio_EasyMode数据
    /// </summary>
    public static float[][] GetStEnemyRatio_EasyMode()
    {
        var datas = LocalDataDAO.GetAllObjects<StEnemyRatio_EasyMode>();

        // Same 28-position layout as the index tables but as floats, so position k of a ratio row
        // refers to the same column as position k of an index row.
        float[][] enemyIndex = new float[datas.Length][];
        for (int i = 0; i < enemyIndex.Length; i++)
        {
            // Keep this order identical to the index methods and to GetStEnemyRatio_HardMode.
            List<float> enemyIndexList = new List<float>();
            enemyIndexList.Add(datas[i].enemy2);
            enemyIndexList.Add(datas[i].enemy5);
            enemyIndexList.Add(datas[i].enemy7); 
	        enemyIndexList.Add(datas[i].enemy9); 
	        enemyIndexList.Add(datas[i].enemy15); 
	        enemyIndexList.Add(datas[i].enemy4); 
	        enemyIndexList.Add(datas[i].enemy6); 
	        enemyIndexList.Add(datas[i].enemy13); 
	        enemyIndexList.Add(datas[i].rand1_1); 
	        enemyIndexList.Add(datas[i].rand1_2); 
	        enemyIndexList.Add(datas[i].rand1_3); 
	        enemyIndexList.Add(datas[i].rand1_4); 
	        enemyIndexList.Add(datas[i].rand2_1); 
	        enemyIndexList.Add(datas[i].rand2_2); 
	        enemyIndexList.Add(datas[i].rand2_3); 
	        enemyIndexList.Add(datas[i].rand2_4); 
	        enemyIndexList.Add(datas[i].rand3_1); 
	        enemyIndexList.Add(datas[i].rand3_2); 
	        enemyIndexList.Add(datas[i].rand3_3); 
	        enemyIndexList.Add(datas[i].rand3_4); 
	        enemyIndexList.Add(datas[i].rand4_1); 
	        enemyIndexList.Add(datas[i].rand4_2); 
	        enemyIndexList.Add(datas[i].rand4_3); 
	        enemyIndexList.Add(datas[i].rand4_4); 
	        enemyIndexList.Add(datas[i].rand5_1); 
	        enemyIndexList.Add(datas[i].rand5_2); 
	        enemyIndexList.Add(datas[i].rand5_3); 
	        enemyIndexList.Add(datas[i].rand5_4); 



            enemyIndex[i] = enemyIndexList.ToArray();
        }

        return enemyIndex;

    }

    /// <summary>
    /// 获取StEnemyRatio_HardMode数据
    /// </summary>
    public static float[][] GetStEnemyRatio_HardMode()
    {
        var datas = LocalDataDAO.GetAllObjects<StEnemyRatio_HardMode>();

        // Hard-mode counterpart of GetStEnemyRatio_EasyMode, with the same column order.
        float[][] enemyIndex = new float[datas.Length][];
        for (int i = 0; i < enemyIndex.Length; i++)
        {
            List<float> enemyIndexList = new List<float>();
            enemyIndexList.Add(datas[i].enemy2);
            enemyIndexList.Add(datas[i].enemy5);
            enemyIndexList.Add(datas[i].enemy7); 
	        enemyIndexList.Add(datas[i].enemy9); 
	        enemyIndexList.Add(datas[i].enemy15); 
	        enemyIndexList.Add(datas[i].enemy4); 
	        enemyIndexList.Add(datas[i].enemy6); 
	        enemyIndexList.Add(datas[i].enemy13); 
	        enemyIndexList.Add(datas[i].rand1_1); 
	        enemyIndexList.Add(datas[i].rand1_2); 
	        enemyIndexList.Add(datas[i].rand1_3); 
	        enemyIndexList.Add(datas[i].rand1_4); 
	        enemyIndexList.Add(datas[i].rand2_1); 
	        enemyIndexList.Add(datas[i].rand2_2); 
	        enemyIndexList.Add(datas[i].rand2_3); 
	        enemyIndexList.Add(datas[i].rand2_4); 
	        enemyIndexList.Add(datas[i].rand3_1); 
	        enemyIndexList.Add(datas[i].rand3_2); 
	        enemyIndexList.Add(datas[i].rand3_3); 
	        enemyIndexList.Add(datas[i].rand3_4); 
	        enemyIndexList.Add(datas[i].rand4_1); 
	        enemyIndexList.Add(datas[i].rand4_2); 
	        enemyIndexList.Add(datas[i].rand4_3); 
	        enemyIndexList.Add(datas[i].rand4_4); 
	        enemyIndexList.Add(datas[i].rand5_1); 
	        enemyIndexList.Add(datas[i].rand5_2); 
	        enemyIndexList.Add(datas[i].rand5_3); 
	        enemyIndexList.Add(datas[i].rand5_4); 



            enemyIndex[i] = enemyIndexList.ToArray();
        }

        return enemyIndex;

    }

	/// <summary>
    /// 获取StQuest数据
    /// </summary>
    public static StQuest[] GetStQuest()
    {
        // Returns the converted array directly; null only when GetAllObjects returns null.
        return LocalDataDAO.GetAllObjects<StQuest>();
    }

	/// <summary>
    /// 获取StTalking数据
    /// </summary>
    public static Map<int,StTalking[]> GetStTalking()
    {
        // Key k holds every row of the talk table numbered k, for k from 1 to 13.
        var dict = new Map<int, StTalking[]>();

        dict.Add(1,LocalDataDAO.GetAllObjects<StTalking_Npc_01>());
		dict.Add(2,LocalDataDAO.GetAllObjects<StTalking_Npc_02>());
		dict.Add(3,LocalDataDAO.GetAllObjects<StTalking_Npc_03>());
		dict.Add(4,LocalDataDAO.GetAllObjects<StTalking_Npc_04>());
		dict.Add(5,LocalDataDAO.GetAllObjects<StTalking_Npc_05>());
		dict.Add(6,LocalDataDAO.GetAllObjects<StTalking_Npc_06>());
		dict.Add(7,LocalDataDAO.GetAllObjects<StTalking_Npc_07>());
		dict.Add(8,LocalDataDAO.GetAllObjects<StTalking_Npc_08>());
		dict.Add(9,LocalDataDAO.GetAllObjects<StTalking_Npc_09>());
		dict.Add(10,LocalDataDAO.GetAllObjects<StTalking_Npc_10>());
		dict.Add(11,LocalDataDAO.GetAllObjects<StTalking_Npc_11>());
		dict.Add(12,LocalDataDAO.GetAllObjects<StTalking_Npc_12>());
		dict.Add(13,LocalDataDAO.GetAllObjects<StTalking_Npc_13>());

        return dict;
    }

    public static List<StTalking> GetStTalkingByIndex(int npcIndex, int index)
    {
        List<StTalking>list = new List<StTalking>();
        // npcIndex is used as a key into DataManager's StTalking, which must already be loaded and
        // hold that key; matching rows are added in stored order, and no match gives an empty
        // list.
        for (int i = 0; i < Singleton<DataManager>.Get().StTalking[npcIndex].Length; i++)
        {
            if (Singleton<DataManager>.Get().StTalking[npcIndex][i].index == index)
            {
                list.Add(Singleton<DataManager>.Get().StTalking[npcIndex][i]);
            }     
        }
        return list;
    }

}

/*
 * Start copies the static game tables from LocalDataService into this singleton, so it must run
 * before those fields are read. It then stamps the play time and resets the daily save keys when
 * the day changes.
 */
using System;
using System.Collections.Generic;
using MoreMountains.Tools;
using UnityEngine;


public class DataManager : Singleton<DataManager>
{
    //关卡数据-注意数值和下标对应关系
    public int[][] StEnemyIndex1;
    public int[][] StEnemyIndex2;
    public List<int[][]> StEnemyIndex = new List<int[][]>();
    public float[][] StEnemyRatio_Easy;
    public float[][] StEnemyRatio_Hard;
    public StQuest[] StQuest;
    public Map<int, StTalking[]> StTalking;

    public void Start()
    {
        // Each call appends, so StEnemyIndex[0] holds set 1 and [1] holds set 2 only if Start runs
        // once.
        StEnemyIndex.Add(LocalDataService.GetStEnemyIndex1());
        StEnemyIndex.Add(LocalDataService.GetStEnemyIndex2());
        StEnemyRatio_Easy = LocalDataService.GetStEnemyRatio_EasyMode();
        StEnemyRatio_Hard = LocalDataService.GetStEnemyRatio_HardMode();
        StQuest = LocalDataService.GetStQuest();
        StTalking = LocalDataService.GetStTalking();
        
        ES3.Save("PlayTime",DateTime.Now);
        int dayOfYear = ES3.Load<int>("LastPlayDay");
        // Compares only the day of the year: a stored 45 against today's 46 resets the free
        // essence flag, the reward flags and the online time.
        if (dayOfYear == -1 || dayOfYear != DateTime.Now.DayOfYear)
        {
            ES3.Save("LastPlayDay",DateTime.Now.DayOfYear);
            ES3.Save("FreeSpaceEssence",true);
            ES3.Save("OnlineReward",new bool[4]);//最后一个预留电池奖励标识
            ES3.Save("OnlineTime",0);
        }
    }
}

using System;
using System.IO;
using MoreMountains.Tools;
using Nova;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

/// <summary>
/// Owns the game loop: Main forwards Unity's callbacks here. Start brings up the managers in the
/// order they depend on each other and opens the splash screen.
/// </summary>
public class App : Singleton<App>
{
    protected const string _saveFileName = "SaveFile.es3";

    public void Start()
    {
        // On first run the shipped default save is copied to persistentDataPath, the way
        // TilemapManager copies tilemap.data, so every key the code loads exists.
        string savePath = Application.persistentDataPath + "/" + _saveFileName;
        string loadPath = Application.streamingAssetsPath + "/" + _saveFileName;
        if (!File.Exists(savePath))
        {
            UnityWebRequest request = UnityWebRequest.Get(loadPath);
            request.SendWebRequest();
            while (!request.isDone)
            {
            }
#pragma warning disable 618
            if (!request.isHttpError && !request.isNetworkError)
#pragma warning restore 618
            {
                File.WriteAllBytes(savePath, request.downloadHandler.data);
            }
        }

        // UIManager first: until it has run, CreateView does nothing.
        Singleton<UIManager>.Get().Start();
        Singleton<DataManager>.Get().Start();
        CharacterManager.LoadDataList();
        LootManager.LoadDataList();
        WeaponManager.LoadDataList();
        NpcManager.LoadDataList();
        SkillManager.LoadDataList();
        EnemyManager.LoadDataList();
        ArtifactObserver.LoadArtifactList();
        // The "Fx" root is not kept across scenes, so FxManager finds or makes it again after
        // each scene load.
        Singleton<FxManager>.Get().Start();
        SceneManager.sceneLoaded += (scene, mode) => Singleton<FxManager>.Get().Start();

        Singleton<UIManager>.Get().CreateView(UI_Type_Enum.E_Opening);
    }

    public void Update()
    {
        // EventMgr queues SendEvent and delivers on its Update.
        Singleton<EventMgr>.Get().Update();
    }

    public void FixedUpdate()
    {
    }

    public void LateUpdate()
    {
    }

    /// <summary>
    /// Time spent paused does not count as play time: the session so far is added to
    /// "OnlineTime" when the game pauses, and "PlayTime" restarts when it resumes.
    /// </summary>
    public void OnApplicationPause(bool isPause)
    {
        if (isPause)
        {
            SavePlayTime();
        }
        else
        {
            ES3.Save("PlayTime", DateTime.Now);
        }
    }

    public void OnApplicationQuit()
    {
        SavePlayTime();
        MMSaveGameEvent.Trigger("Save");
    }

    /// <summary>
    /// OnlineView shows "OnlineTime" plus the time since "PlayTime" as today's play time.
    /// </summary>
    private void SavePlayTime()
    {
        DateTime now = DateTime.Now;
        ES3.Save("OnlineTime", ES3.Load<int>("OnlineTime") + (int)now.Subtract(ES3.Load<DateTime>("PlayTime")).TotalSeconds);
        ES3.Save("PlayTime", now);
    }
}

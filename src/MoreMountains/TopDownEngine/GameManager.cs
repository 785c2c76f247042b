/*
 * A persistent singleton that holds run counters and static game flags shared across scenes, and
 * turns engine events into pause, quit, restart and save. Save writes four counters to ES3 and
 * asks the loot, artifact and skill systems to save as well. Restore reads the same four counters
 * back. Quit and Restart both reset the counters and delete the Artifact and Inventory save
 * folders, and they clear the "SavedData" flag. Aim assist and bloom are kept in a GameSettings
 * file through MMSaveLoadManager, apart from the ES3 keys.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using MoreMountains.Tools;
using MoreMountains.Feedbacks;
using MoreMountains.FeedbacksForThirdParty;

namespace MoreMountains.TopDownEngine
{
    [AddComponentMenu("TopDown Engine/Managers/Game Manager")]
    public class GameManager : MMPersistentSingleton<GameManager>, MMEventListener<MMGameEvent>, MMEventListener<TopDownEngineEvent>, MMEventListener<MMSaveGameEvent>
    {
        [Header("Settings")]
        public GameSettings Settings;

        /// <summary>
        /// Folder and file name for the GameSettings file used by save, load and reset.
        /// </summary>
        protected const string _saveFolderName = "Settings/";
        protected const string _saveFileName = "game.settings";
        [Header("Record")]

        public int PassRoomCount = 0;
        public int DefeatBossCount = 0;
        public int GainArtifactCount = 0;
        public int CharacterId = 0;
        public int CharacterSkinId = 0;
        public int ArtifactRewardCounter = 0;
        public int AdRespawnTimes = 0;
        public int FreeHpUseTimes = 0;

        [Header("FreeSpaceEssence")]
        public bool FreeSpaceEssence = false;

        [Header("Debug")]
        [MMReadOnly]
        public int AdPlayTimes;
        public bool Paused = false;
        [Header("游戏参数")]
        public GameState GameState = GameState.GameState_Idle;
        public GameDifficulty GameDifficulty = GameDifficulty.GameDifficulty_Easy;
        public int TargetFrameRate = 300;
        /// <summary>
        /// These static flags are set by Quit, Restart and Save, so they persist across scenes
        /// without an instance lookup.
        /// </summary>
        public static bool NewGame = false;
        public static bool FreeResources = false;
        public static bool IsGaming = false;
        public static bool IsDying = false;
        public static bool isGuiding = false;


        protected virtual void Start()
        {
            Application.targetFrameRate = TargetFrameRate;
            // If loading returns null, Settings keeps its inspector values.
            LoadGameSettings();
            // ColonyManager may replace this value with TemporaryCharacterId.
            CharacterId = ES3.Load<int>("CharacterId");
            IsDying = false;
        }
        /// <summary>
        /// 游戏状态重置
        /// </summary>
        public virtual void Reset()
        {
            Time.timeScale = 1f;
            Paused = false;
        }

        public void UpdateEveryDayData()
        {
            // Data resets when LastPlayDay is -1 or differs from today's DayOfYear. For example, a
            // save from day 44 read on day 45 grants the free essence again and clears the online
            // rewards.
            if (ES3.Load<int>("LastPlayDay") == -1 || ES3.Load<int>("LastPlayDay") != DateTime.Now.DayOfYear)
            {
                ES3.Save("LastPlayDay", DateTime.Now.DayOfYear);
                FreeSpaceEssence = true;
                ES3.Save("FreeSpaceEssence", FreeSpaceEssence);
                // Four online reward flags are stored, all false.
                ES3.Save("OnlineReward", new bool[4]);
            }
            else
            {
                // On the same day, the stored flag is used, so a spent free essence stays spent.
                FreeSpaceEssence = ES3.Load<bool>("FreeSpaceEssence");
            }
        }

        /// <summary>
        /// 游戏暂停
        /// </summary>
        public virtual void Pause()
        {
            // Pause works as a toggle: while time runs it freezes, and once frozen it calls
            // UnPause.
            if (Time.timeScale > 0.0f)
            {
                MMTimeScaleEvent.Trigger(MMTimeScaleMethods.For, 0f, 0f, false, 0f, true);
                Paused = true;
            }
            else
            {
                UnPause();
            }
            // LevelManager is only used in scene_game, where the character pause is toggled as
            // well.
            if (Singleton<LoadingManager>.Get().curSceneName.Equals("scene_game"))
            {
                LevelManager.Instance.ToggleCharacterPause();
            }
        }

        /// <summary>
        /// 游戏开始
        /// </summary>
        public virtual void UnPause()
        {
            // Time scale goes back to 1 and Paused is cleared. The character pause is toggled
            // again in scene_game.
            MMTimeScaleEvent.Trigger(MMTimeScaleMethods.Unfreeze, 1f, 0f, false, 0f, false);
            Paused = false;
            if (Singleton<LoadingManager>.Get().curSceneName.Equals("scene_game"))
            {
                LevelManager.Instance.ToggleCharacterPause();
            }
        }


        /// <summary>
        /// 游戏退出
        /// </summary>
        public virtual void Quit()
        {
            NewGame = true;
            IsGaming = false;
            IsDying = false;
            GameState = GameState.GameState_Idle;
            UnPause();
            ResetAllSaves();
            ES3.Save("SavedData", false);
            // Clearing the temporary ID makes the colony fall back to the saved CharacterId.
            ES3.Save("TemporaryCharacterId", 0);
        }

        /// <summary>
        /// 游戏重新开始
        /// </summary>
        public virtual void Restart()
        {
            NewGame = true;
            // Only Restart sets FreeResources, and Save clears it again.
            FreeResources = true;
            IsGaming = true;
            IsDying = false;
            GameState = GameState.GameState_Idle;
            UnPause();
            ResetAllSaves();
            ES3.Save("SavedData", false);
        }


        /// <summary>
        /// 存档
        /// </summary>
        public virtual void Save()
        {
         
            // Saving also clears the run flags and unpauses the game.
            NewGame = false;
            FreeResources = false;
            IsDying = false;
            GameState = GameState.GameState_Idle;
            UnPause();
            ES3.Save("PassRoomCount", PassRoomCount);
            ES3.Save("DefeatBossCount", DefeatBossCount);
            ES3.Save("AdRespawnTimes", AdRespawnTimes);
            ES3.Save("FreeHpUseTimes", FreeHpUseTimes);
            // LastPlayTime is stamped only when UpdateLastPlayTime is set, and the flag is then
            // cleared.
            if (ES3.Load<bool>("UpdateLastPlayTime")) { ES3.Save("UpdateLastPlayTime", false); ES3.Save("LastPlayTime", DateTime.Now); }
            LootManager.Save();
            ArtifactObserver.Save();
            SkillManager.Save();
        }

        /// <summary>
        /// 游戏回档
        /// </summary>
        public virtual void Restore()
        {
            IsGaming = true;
            // GainArtifactCount is neither saved nor restored here.
            PassRoomCount = ES3.Load<int>("PassRoomCount");
            DefeatBossCount = ES3.Load<int>("DefeatBossCount");
            AdRespawnTimes = ES3.Load<int>("AdRespawnTimes");
            FreeHpUseTimes = ES3.Load<int>("FreeHpUseTimes");
        }

        public virtual void ResetAllSaves()
        {
            MMSaveLoadManager.DeleteSaveFolder("Artifact");
            MMSaveLoadManager.DeleteSaveFolder("Inventory");
            PassRoomCount = 0;
            DefeatBossCount = 0;
            GainArtifactCount = 0;
            // The starting AdRespawnTimes is the saved level at AdventureLv[3] times
            // Buff_Additional[3], not zero.
            AdRespawnTimes = ES3.Load<int>(Datas.AdventureLv[3]) * GameConstants.Buff_Additional[3];
            FreeHpUseTimes = 0;
            AdPlayTimes = 0;
        }

        protected virtual void SetAimAssist(bool status)
        {
            Settings.AimAssist = status;
            SaveGameSettings();
        }

        protected virtual void SetBloom(bool status)
        {
            Settings.Bloom = status;
            SaveGameSettings();
        }

        public void SwitchAimAssist()
        {
            // Each switch flips the flag and writes the settings file at once.
            SetAimAssist(!Settings.AimAssist);
        }

        public void SwitchBloom()
        {
            SetBloom(!Settings.Bloom);
        }


        protected virtual void SaveGameSettings()
        {
            MMSaveLoadManager.Save(Settings, _saveFileName, _saveFolderName);
        }
        protected virtual void LoadGameSettings()
        {
            GameSettings returnedSettings = (GameSettings)MMSaveLoadManager.Load(typeof(GameSettings), _saveFileName, _saveFolderName);
            if (returnedSettings != null)
            {
                Settings = returnedSettings;
            }
        }

        protected virtual void ResetGameSettings()
        {
            // Only the file is deleted. The Settings already in memory are left unchanged.
            MMSaveLoadManager.DeleteSave(_saveFileName, _saveFolderName);
        }
        /// <summary>
        /// 监听游戏事件
        /// </summary>
        /// <param name="gameEvent"></param>
        public virtual void OnMMEvent(MMGameEvent gameEvent)
        {


        }
        /// <summary>
        /// 监听游戏事件
        /// </summary>
        /// <param name="engineEvent"></param>
        public virtual void OnMMEvent(TopDownEngineEvent engineEvent)
        {
            // Pause, UnPause, Quit and Restart events go to the matching methods. Other event
            // types are ignored.
            switch (engineEvent.EventType)
            {
                case TopDownEngineEventTypes.Pause:
                    Pause();
                    break;
                case TopDownEngineEventTypes.UnPause:
                    UnPause();
                    break;
                case TopDownEngineEventTypes.Quit:
                    Quit();
                    break;
                case TopDownEngineEventTypes.Restart:
                    Restart();
                    break;
            }
        }

        /// <summary>
        /// 监听multi存档事件
        /// </summary>
        public void OnMMEvent(MMSaveGameEvent eventType)
        {
            // Only an event named "Save" triggers a save.
            switch (eventType.EventName)
            {
                case "Save":
                    Save();
                    break;
            }
        }

        /// <summary>
        /// 开启监听
        /// </summary>
        protected virtual void OnEnable()
        {
            // Each listener registered here is removed in OnDisable, so a disabled manager
            // receives no events.
            this.MMEventStartListening<MMGameEvent>();
            this.MMEventStartListening<TopDownEngineEvent>();
            this.MMEventStartListening<MMSaveGameEvent>();
        }
        /// <summary>
        /// 关闭监听
        /// </summary>
        protected virtual void OnDisable()
        {
            this.MMEventStopListening<MMGameEvent>();
            this.MMEventStopListening<TopDownEngineEvent>();
            this.MMEventStopListening<MMSaveGameEvent>();
        }

    }
}

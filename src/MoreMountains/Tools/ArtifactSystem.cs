using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace MoreMountains.Tools
{
    /// <summary>
    /// 神器SO List
    /// </summary>
    [CreateAssetMenu(fileName = "ArtifactList", menuName = "MoreMountains/Artifact List")]
    public class ArtifactList : ScriptableObject
    {
        public List<ArtifactState> Artifacts;
        public string ArtifactsListID = "ArtifactList";
    }
}

namespace MoreMountains.Tools
{
    /// <summary>
    /// A class used to store the artifact states, in edit or play mode
    /// </summary>
    [ExecuteAlways]
    public class ArtifactObserver : Singleton<ArtifactObserver>
    {
    	/// the name to use if none was specified
        const string _defaultFileName = "Artifact"; 
        /// the current save folder
        const string _saveFolderName = "Artifact/"; 
        /// the extension of the save file
        const string _saveFileExtension = ".artifacts";
        /// <summary>
        /// Resources path of the ArtifactList asset. It is read only while ArtifactsList is still
        /// null.
        /// </summary>
        const string _dataFileName = "Data/data_artifact_all";
        /// the name to use for the save when creating it
        static private string _saveFileName = null;
        /// the name specified in the list to find
        static private string _listID = null;
        /// 玩家拥有的神器列表
        public static List<ArtifactState> ArtifactsList { get; private set; }
        /// <summary>
        /// Indexes of artifacts unlocked in the encyclopedia. Each new index is written to the
        /// "ArtifactWikiList" key as soon as it is added.
        /// </summary>
        public static List<int> artifactWikiList;
        /// <summary>
        /// Upgrade levels loaded from the "ArtifactLv" key. Changes are written back only when Save
        /// is called.
        /// </summary>
        public static int[] ArtifactLv;

        /// <summary>
        /// On Start, loads the artifact list
        /// </summary>
        public void Start()
        {
        	LoadArtifactList();
        }

        /// <summary>
        /// Runs only while ArtifactsList is null. The lists are static and outlive scene loads, so
        /// a later Start keeps the runtime state instead of reloading it.
        /// </summary>
        public static void LoadArtifactList()
        {
	        if (ArtifactsList == null)
	        {
	            ArtifactsList = new List<ArtifactState>();
	
	            ArtifactList artifactList = (ArtifactList)Resources.Load(_dataFileName); //根据文件路径加载一个Artifact
	            // DeterminePath builds the save name from _listID, so this method must run before
	            // SaveArtifacts or LoadSavedArtifacts.
	            _listID = artifactList.ArtifactsListID;
	            foreach (ArtifactState state in artifactList.Artifacts)
	            {
	                ArtifactsList.Add(state.Copy()); //注意使用Copy函数进行深拷贝，避免运行过程中修改ScriptableObject的数据
	            }
	            // 加载解锁列表
	            artifactWikiList = new List<int>(ES3.Load<int[]>("ArtifactWikiList"));
	            // 加载强化等级
	            ArtifactLv = ES3.Load<int[]>("ArtifactLv");
	        }
        }

        /// <summary>
        /// Linear search by ArtifactID. The first match wins, and an empty list or an absent ID
        /// gives null.
        /// </summary>
        private static ArtifactState ArtifactManagerContains(string searchedID)
        {
            if (ArtifactsList.Count == 0)
            {
                return null;
            }
            else
            {
                foreach (ArtifactState state in ArtifactsList)
                {
                    if (state.ArtifactID == searchedID)
                    {
                        // 数据找到
                        return state;
                    }
                }

                return null; //当前列表中不存在
            }
        }

        // 解锁图鉴（获得时解锁）
        public static void UnlockWiki(int index)
        {
	        // Contains stops duplicate indexes, so the save key is written only on a first unlock.
	        if (!artifactWikiList.Contains(index))
            {
                artifactWikiList.Add(index);
                ES3.Save("ArtifactWikiList", artifactWikiList.ToArray());
            }
        }

        // 存储强化值
        public static void Save()
        {
            ES3.Save("ArtifactLv", ArtifactLv);
        }

        /// <summary>
        /// Loads all the previously saved artifacts from the save file 
        /// </summary>
        public static void LoadSavedArtifacts()
        {
            // _saveFileName is a static that only DeterminePath sets, so the path must be
            // refreshed before the file name is built.
            DeterminePath();

            // A null result leaves every UnlockedStatus unchanged, because Extract returns early
            // on null.
            SerializedArtifactManager artifactManager = (SerializedArtifactManager)MMSaveLoadManager.Load(typeof(SerializedArtifactManager), _saveFileName + _saveFileExtension, _saveFolderName);
            ExtractSerializedArtifactManager(artifactManager);
        }

        /// <summary>
        /// Saves all artifacts to a file
        /// </summary>
        public static void SaveArtifacts()
        {
            DeterminePath();

            SerializedArtifactManager artifactManager = new SerializedArtifactManager();
            FillSerializedArtifactManager(artifactManager);
            MMSaveLoadManager.Save(artifactManager, _saveFileName + _saveFileExtension, _saveFolderName);
        }

        /// <summary>
        /// Determines the path to use for save/load from the artifact list ID
        /// </summary>
        static void DeterminePath(string specifiedFileName="")
        {
            string _fileName;
            // The name comes from the list ID, or from the default when the ID is empty. A
            // non-empty specifiedFileName overrides both; the callers shown pass none.
            if (_listID == "")
                { _fileName = _defaultFileName; }
            else { _fileName = _listID; }
            
            if (specifiedFileName!="")
            {
                _fileName = specifiedFileName;
            }
            _saveFileName = _fileName;
        }

        /// <summary>
        /// Fills the serialized artifact manager with all the artifacts' current values
        /// </summary>
        /// <param name="serializedArtifacts"></param>
        public static void FillSerializedArtifactManager(SerializedArtifactManager serializedArtifacts)
        {
            // Only the ID and the unlock flag go to the file, in ArtifactsList order. The data
            // field and levels stay in ES3.
            serializedArtifacts.Artifacts = new SerializedArtifact[ArtifactsList.Count];
            
            for (int i = 0;i<ArtifactsList.Count();i++)
            {
                serializedArtifacts.Artifacts[i] = new SerializedArtifact(ArtifactsList[i].ArtifactID, ArtifactsList[i].UnlockedStatus);
            }
        }

        /// <summary>
        /// Loops through all SerializedArtifactManager entries and updates its own values accordingly
        /// Does not change the list of artifacts, only the values of already existing ones
        /// </summary>
        /// <param name="serializedArtifacts"></param>
        public static void ExtractSerializedArtifactManager(SerializedArtifactManager serializedArtifacts)
        {
            if (serializedArtifacts == null)
            {
                return;
            }

            // Saved IDs that are not in the list are ignored. Artifacts with no saved entry keep
            // their status, and when a saved ID appears twice the later entry wins.
            for (int i = 0; i < ArtifactsList.Count(); i++)
            {
                for (int j = 0; j < serializedArtifacts.Artifacts.Length; j++)
                {
                    if (ArtifactsList[i].ArtifactID == serializedArtifacts.Artifacts[j].ArtifactID)
                    {
                        ArtifactsList[i].UnlockedStatus = serializedArtifacts.Artifacts[j].UnlockedStatus;
                    }
                }
            }
        }

    }

    /// <summary>
    /// 神器信息载体
    /// </summary>
    [System.Serializable]
    public class ArtifactState
    {
        public string ArtifactID;
        public bool UnlockedStatus;
        public TopDownEngine.ArtifactData data;

        /// <summary>
        /// 此神器的副本
        /// </summary>
        public virtual ArtifactState Copy()
        {
            // The JSON round trip gives a separate instance that holds only fields JsonUtility
            // serializes, so edits never reach the asset.
            return UnityEngine.JsonUtility.FromJson<ArtifactState>(UnityEngine.JsonUtility.ToJson(this));
        }
    }

    /// <summary>
    /// 解锁神器时发出的事件
    /// </summary>
    public struct ArtifactUnlockedEvent
    {
        public ArtifactState Artifact;

        static ArtifactUnlockedEvent _event;
        public ArtifactUnlockedEvent(ArtifactState newArtifact)
        {
            Artifact = newArtifact;
        }
        /// <summary>
        /// Trigger reuses one static instance and overwrites Artifact on every call; the
        /// constructor plays no part in it.
        /// </summary>
        public static void Trigger(ArtifactState newArtifact)
        {
            _event.Artifact = newArtifact;
            MMEventManager.TriggerEvent(_event);
        }
    }

    /// <summary>
    /// A serializable class used to store artifacts' IDs and unlocked status
    /// </summary>
    //反序列化神器（ArtifactObserver脚本）

    [System.Serializable]
    public class SerializedArtifact
    {
        public string ArtifactID;
        public bool UnlockedStatus;
        public SerializedArtifact(string artifactID, bool unlockedStatus)
        {
            ArtifactID = artifactID;
            UnlockedStatus = unlockedStatus;
        }

    }

    /// <summary>
    /// A serializable class used to store the list of all existing artifacts
    /// </summary>
    //反序列化存储一个神器的列表（ArtifactObserver脚本）
    [System.Serializable]
    public class SerializedArtifactManager
    {
        public SerializedArtifact[] Artifacts;
    }
}

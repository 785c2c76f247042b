// Stand-in for MoreMountains Tools' MMSaveLoadManager: objects are written as JSON (UnityEngine.JsonUtility,
// public and [SerializeField] fields) to persistentDataPath/MMData/<folder>/<file>.
using System;
using System.IO;
using UnityEngine;

namespace MoreMountains.Tools
{
    public static class MMSaveLoadManager
    {
        const string BaseFolderName = "MMData";

        static string FolderPath(string folderName)
        {
            var root = Path.Combine(Application.persistentDataPath, BaseFolderName);
            var sub = (folderName ?? "").Trim('/', '\\');
            return sub.Length == 0 ? root : Path.Combine(root, sub);
        }

        public static void Save(object saveObject, string fileName, string folderName = "")
        {
            var dir = FolderPath(folderName);
            Directory.CreateDirectory(dir);
            // The library writes with binary serialization by default. This stub writes
            // JsonUtility text instead, so only the fields JsonUtility handles are kept;
            // dictionaries and properties are left out.
            File.WriteAllText(Path.Combine(dir, fileName), JsonUtility.ToJson(saveObject, true));
        }

        /// <summary>The saved object, or null when the file is missing or unreadable.</summary>
        public static object Load(Type objectType, string fileName, string folderName = "")
        {
            var path = Path.Combine(FolderPath(folderName), fileName);
            if (!File.Exists(path)) return null;
            try
            {
                return JsonUtility.FromJson(File.ReadAllText(path), objectType);
            }
            catch (Exception e)
            {
                Debug.LogError("MMSaveLoadManager: could not load " + path + ": " + e.Message);
                return null;
            }
        }

        public static void DeleteSave(string fileName, string folderName = "")
        {
            var path = Path.Combine(FolderPath(folderName), fileName);
            if (File.Exists(path)) File.Delete(path);
        }

        public static void DeleteSaveFolder(string folderName)
        {
            var dir = FolderPath(folderName);
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
        }
    }
}

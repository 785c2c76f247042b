/*
 * Lazily loads the character data asset from Resources into a static list once, then serves
 * entries by position. Start triggers the load, but LoadDataList is static and can be called
 * before any instance exists.
 */
using System.Collections.Generic;
using UnityEngine;
using MoreMountains.TopDownEngine;

namespace MoreMountains.Tools
{
    /// <summary>
    /// 角色数据管理器
    /// </summary>
    [ExecuteAlways]
    public class CharacterManager : Singleton<CharacterManager>
    {
        const string _characterDataFileName = "Data/data_character_all"; //文件路径（R目录下相对路径）
        public static List<CharacterData> CharacterDataList { get; private set; } //角色列表

        /// <summary>
        /// On Start, loads the character data list
        /// </summary>
        public void Start()
        {
            LoadDataList();
        }

        public static void LoadDataList()
        {
            // The null check makes loading run only once; later calls keep the existing list even
            // if the asset changes.
            if (CharacterDataList == null)
            {
                CharacterDataList = new List<CharacterData>();

                CharacterDataList _data = (CharacterDataList)Resources.Load(_characterDataFileName); //根据文件路径加载角色数据
                CharacterDataList.AddRange(_data.CharacterDatas);
            }
        }

        public static CharacterData GetCharacterData(int index)
        {
            // Takes a zero-based index, unlike the one-based getters in the other managers; an
            // out-of-range value throws.
            return CharacterDataList[index];
        }
    }
}

/*
 * A ScriptableObject asset holding the CharacterData entries and an ID string; CharacterManager
 * loads it from Resources and copies the list into a static list.
 */
using System.Collections.Generic;
using UnityEngine;
using MoreMountains.TopDownEngine;

namespace MoreMountains.Tools
{
    /// <summary>
    /// Character Data SO List
    /// </summary>
    [CreateAssetMenu(fileName = "CharacterDataList", menuName = "MoreMountains/Character Data List")]
    public class CharacterDataList : ScriptableObject
    {
        public List<CharacterData> CharacterDatas;
        public string CharacterListID = "CharacterDataList";
    }
}

using UnityEngine;

namespace MoreMountains.TopDownEngine
{
    /// <summary>
    /// Stores whether music and sound effects are on
    /// </summary>
    [System.Serializable]
    public class SoundSettings  
    {
        /// <summary>
        /// Both music and sound effects are on by default.
        /// </summary>
        public bool MusicOn = true;
        public bool SfxOn = true;
    }
}

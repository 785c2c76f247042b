// Stand-in for the TopDownEngine SoundManager, as this project extended it (PlaySound by
// Audio_Type_Enum, looping sounds, one music-and-sfx switch). There is no audio device: nothing is
// heard, but the settings toggle and persist (MMSaveLoadManager, Settings/sound.settings), and
// PlaySound(AudioClip, ...) hands back an AudioSource the caller can stop.
using MoreMountains.Tools;
using UnityEngine;

namespace MoreMountains.TopDownEngine
{
    public class SoundManager : MMPersistentSingleton<SoundManager>
    {
        protected const string _saveFolderName = "Settings/";
        protected const string _saveFileName = "sound.settings";

        /// <summary>Whether music and sound effects are on (loaded on enable, saved on each switch).</summary>
        public SoundSettings Settings = new SoundSettings();

        bool settingsLoaded;

        protected virtual void OnEnable() => LoadSoundSettings();

        /// <summary>Plays one of the game's sounds (no clips here: nothing is heard).</summary>
        public virtual void PlaySound(Audio_Type_Enum type, bool loop = false)
        {
            LoadSoundSettings();
        }

        /// <summary>Plays a clip at a position: a temporary AudioSource object, destroyed after the clip
        /// unless it loops (stop a loop with StopLoopingSound). Null when sound effects are off or there
        /// is no clip.</summary>
        public virtual AudioSource PlaySound(AudioClip sfx, Vector3 location, bool loop = false)
        {
            LoadSoundSettings();
            if (!Settings.SfxOn || sfx == null) return null;
            var temporaryAudio = new GameObject("TempAudio");
            temporaryAudio.transform.SetParent(transform);
            temporaryAudio.transform.position = location;
            var audioSource = temporaryAudio.AddComponent<AudioSource>();
            audioSource.clip = sfx;
            audioSource.loop = loop;
            audioSource.Play();
            if (!loop) Destroy(temporaryAudio, sfx.length);
            return audioSource;
        }

        public virtual void StopLoopingSound(AudioSource source)
        {
            if (source == null) return;
            source.Stop();
            Destroy(source.gameObject);
        }

        /// <summary>Turns music and sound effects both on or both off (following the music flag) and saves.</summary>
        public virtual void SwitchMusicAndSfx()
        {
            LoadSoundSettings();
            Settings.MusicOn = !Settings.MusicOn;
            Settings.SfxOn = Settings.MusicOn;
            SaveSoundSettings();
        }

        protected virtual void SaveSoundSettings() => MMSaveLoadManager.Save(Settings, _saveFileName, _saveFolderName);

        /// <summary>Loads the saved settings once; with none saved, the inspector values stay.</summary>
        protected virtual void LoadSoundSettings()
        {
            if (settingsLoaded) return;
            settingsLoaded = true;
            if (MMSaveLoadManager.Load(typeof(SoundSettings), _saveFileName, _saveFolderName) is SoundSettings saved) Settings = saved;
            if (Settings == null) Settings = new SoundSettings();
        }
    }
}

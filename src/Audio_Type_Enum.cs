using MoreMountains.TopDownEngine;
using UnityEngine;

/// <summary>
/// The game's sound effects, played through SoundManager.PlaySound.
/// </summary>
public enum Audio_Type_Enum
{
    Audio_Type_UI_Click,
    Audio_Type_UI_Start,
    Audio_Type_UI_Dialog,
    Audio_Type_UI_Boss_Showup,
    Audio_Type_UI_LuckyWheel_Equip,
    Audio_Type_UI_LuckyWheel_Roll,
    Audio_Type_UI_SwitchWeapon,
    Audio_Type_Enemy_Spawn
}

public static class AudioExtensions
{
    /// <summary>
    /// Lets a script play a sound as this.PlaySound(type).
    /// </summary>
    public static void PlaySound(this Component component, Audio_Type_Enum audioType, bool loop = false)
    {
        SoundManager.Instance.PlaySound(audioType, loop);
    }
}

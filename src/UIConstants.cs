/*
 * Shared UI constants: pairs of colours for enough or not enough, on or off, and locked or
 * unlocked states on several screens, arrays looked up by item quality, and composite format
 * strings for adventure buff tips. The fields are readonly, but that fixes only the references, so
 * the array elements themselves stay writable.
 */
using UnityEngine;

/// <summary>
/// Colours, texts and offsets shared by the screens. The quality arrays are indexed by item
/// quality - 1 (qualities 1 to 6; 6 and up also gets the shining title).
/// </summary>
public static class UIConstants
{
    public static readonly Vector2 UI_Card_Offset = new Vector2(0, 120);

    public static readonly Color Color_UI_SpaceEssence_Enough = Color.white;
    public static readonly Color Color_UI_SpaceEssence_NotEnough = Color.red;
    public static readonly Color Color_UI_Loot_Enough = Color.white;
    public static readonly Color Color_UI_Loot_NotEnough = Color.red;
    public static readonly Color Color_UI_Text_ON = Color.white;
    public static readonly Color Color_UI_Text_OFF = Color.gray;
    public static readonly Color Color_UI_Wiki_Unlock = Color.white;
    public static readonly Color Color_UI_Wiki_Lock = Color.black;
    public static readonly Color Color_UI_Minimap_CurrentLocation = Color.white;
    public static readonly Color Color_UI_Minimap_Explored = Color.gray;
    public static readonly Color Color_UI_Progress_Clear = Color.white;
    public static readonly Color Color_UI_Progress_NoClear = Color.gray;
    public static readonly Color Color_UI_Skill_Selected = Color.white;
    public static readonly Color Color_UI_Skill_UnSelected = Color.gray;
    public static readonly Color Color_UI_ArtifactDonate_Text_Unlock = Color.white;
    public static readonly Color Color_UI_ArtifactDonate_Text_Lock = Color.gray;
    public static readonly Color Color_UI_ArtifactDonate_Frame_Unlock = Color.white;
    public static readonly Color Color_UI_ArtifactDonate_Frame_Lock = Color.gray;

    /// <summary>
    /// Six entries for qualities 1 to 6, so quality 5 reads index 4, which is yellow; only indices
    /// 0 to 5 exist.
    /// </summary>
    public static readonly Color[] Color_UI_CardTitle_Quality =
    {
        Color.gray, Color.green, Color.blue, Color.magenta, Color.yellow, Color.red
    };
    /// <summary>
    /// Matches the title colours except in the last entry, so quality 6 gets a white background
    /// under a red title.
    /// </summary>
    public static readonly Color[] Color_UI_CardBg_Quality =
    {
        Color.gray, Color.green, Color.blue, Color.magenta, Color.yellow, Color.white
    };
    /// <summary>
    /// Refers to the same array as the card titles rather than a copy, so both always give the same
    /// colour for every quality.
    /// </summary>
    public static readonly Color[] Color_AirDrop_Item_Quality = Color_UI_CardTitle_Quality;
    /// <summary>
    /// Quality names in the same order, also read at index quality - 1.
    /// </summary>
    public static readonly string[] Text_Item_Quality = { "普通", "优秀", "稀有", "史诗", "传说", "神话" };

    /// <summary>
    /// One tip per adventure buff: {0} is its level, {1} its bonus (level x Buff_Additional).
    /// </summary>
    public static readonly string[] Text_UI_Game_Buff_Tips =
    {
        "冒险等级{0}：伤害提升{1}%",
        "冒险等级{0}：初始金币+{1}",
        "冒险等级{0}：初始护甲+{1}",
        "冒险等级{0}：复活次数+{1}"
    };
}

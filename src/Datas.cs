/// <summary>
/// ES3 key names of the saved values kept one per slot.
/// </summary>
public static class Datas
{
    /// <summary>
    /// The four adventure buffs, in the order of GameConstants.Buff_Additional.
    /// </summary>
    public static readonly string[] AdventureLv = { "AdventureLv1", "AdventureLv2", "AdventureLv3", "AdventureLv4" };

    /// <summary>
    /// One entry per playable character, character id - 1.
    /// </summary>
    public static readonly string[] CharacterUnlock = { "CharacterUnlock1", "CharacterUnlock2", "CharacterUnlock3", "CharacterUnlock4", "CharacterUnlock5" };
    public static readonly string[] CharacterLv = { "CharacterLv1", "CharacterLv2", "CharacterLv3", "CharacterLv4", "CharacterLv5" };

    /// <summary>
    /// The three temporary weapons of the colony shop.
    /// </summary>
    public static readonly string[] TemporaryWeaponLv = { "TemporaryWeaponLv1", "TemporaryWeaponLv2", "TemporaryWeaponLv3" };
    public static readonly string[] TemporaryWeaponActived = { "TemporaryWeaponActived1", "TemporaryWeaponActived2", "TemporaryWeaponActived3" };
    public static readonly string[] TemporaryWeaponProgress = { "TemporaryWeaponProgress1", "TemporaryWeaponProgress2", "TemporaryWeaponProgress3" };
}

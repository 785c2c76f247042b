/// <summary>
/// Level reward kinds; Nothing is 0, then the upgrades and new items run 1 to 5.
/// </summary>
public enum LevelRewardType
{
    LevelRewardType_Nothing = 0,
    LevelRewardType_PrimaryWeaponUpgrade,
    LevelRewardType_SecondaryWeaponUpgrade,
    LevelRewardType_NewWeapon,
    LevelRewardType_NewSkill,
    LevelRewardType_NewArtifact
}

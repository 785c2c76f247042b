/// <summary>
/// Reward kinds; Nothing is -1 and the rest start at 1, so 0 matches no member.
/// </summary>
public enum RewardType
{
    RewardType_Nothing = -1,

    RewardType_Npc = 1,
    RewardType_SpaceEssence = 2, // 灵基
    RewardType_SoulEssence = 3 // 灵魂
}

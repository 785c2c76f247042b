/// <summary>
/// The five tabs of the wiki.
/// </summary>
public enum WikiType
{
    WikiType_Weapon,
    WikiType_Artifact,
    WikiType_Skill,
    WikiType_Enemy,
    WikiType_Loot
}

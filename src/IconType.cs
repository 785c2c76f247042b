/// <summary>
/// Icon kinds; Nothing is 0, Artifact 1 and Loot 2.
/// </summary>
public enum IconType
{
        IconType_Nothing = 0,
        IconType_Artifact,
        IconType_Loot
}

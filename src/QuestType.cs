/// <summary>
/// Quest kinds; Nothing is -1, Rescue 1 and Collect 2, so default value 0 matches no member.
/// </summary>
public enum QuestType
{
    QuestType_Nothing = -1,

    QuestType_Rescue = 1,
    QuestType_Collect = 2
}

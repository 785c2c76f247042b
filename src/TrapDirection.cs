/// <summary>
/// Trap directions marked Serializable; Nothing is 0, Horizontal 1 and Vertical 2.
/// </summary>
[System.Serializable]
public enum TrapDirection
{
    TrapDirection_Nothing = 0,
    TrapDirection_Horizontal,
    TrapDirection_Vertical
}

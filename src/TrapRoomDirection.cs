/// <summary>
/// Room directions with Nothing at -1, so Horizontal is 0 and the default value.
/// </summary>
[System.Serializable]
public enum TrapRoomDirection
{
    TrapRoomDirection_Nothing = -1,
    TrapRoomDirection_Horizontal,
    TrapRoomDirection_Vertical
}

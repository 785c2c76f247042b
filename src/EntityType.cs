/// <summary>
/// Entity kinds; values 6 to 9 are skipped, so UI is 10 and Popup 11.
/// </summary>
public enum EntityType
{
        Nothing = 0,
        Character = 1,
        Enemy = 2,
        Map = 3,
        Fx = 4,
        Resource = 5,
        UI = 10,
        Popup = 11
}

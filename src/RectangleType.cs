/// <summary>
/// Rectangle kinds numbered 0 to 4, with Nothing at 0 as the default.
/// </summary>
public enum RectangleType
{
        RectangleType_Nothing = 0,
        RectangleType_CommonRectangle,
        RectangleType_RegularRectangle,
        RectangleType_IrregularRectangle,
        RectangleType_RandomObstacleRectangle
}

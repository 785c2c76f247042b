/// <summary>
/// Tilemap kinds numbered 0 to 4, with Nothing at 0 and Hole at 4.
/// </summary>
public enum TilemapType
{
        TilemapType_Nothing = 0,
        TilemapType_Ground,
        TilemapType_GroundDecoration,
        TilemapType_Wall,
        TilemapType_Hole
}

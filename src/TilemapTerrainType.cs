/// <summary>
/// Terrain kinds; Nothing is 0, Room 1 and Path 2.
/// </summary>
public enum TilemapTerrainType
{
        TilemapTerrainType_Nothing = 0,
        TilemapTerrainType_Room,
        TilemapTerrainType_Path
}

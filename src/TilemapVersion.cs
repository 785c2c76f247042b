/// <summary>
/// Version tags; Nothing is 0, so each numbered version's value equals its number.
/// </summary>
public enum TilemapVersion
{
	TilemapVersion_Nothing = 0,
	TilemapVersion_1,
	TilemapVersion_2,
	TilemapVersion_3
}

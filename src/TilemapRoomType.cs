/// <summary>
/// Room kinds numbered from 0 in declared order, Battle at 0 through AirDrop at 18, with Trap set
/// apart at 999.
/// </summary>
public enum TilemapRoomType
{
        TilemapRoomType_Battle = 0,
        TilemapRoomType_Boss,
        TilemapRoomType_Challenge,
        TilemapRoomType_Coin,
        TilemapRoomType_Entry,
        TilemapRoomType_Exit,
        TilemapRoomType_HpExchange,
        TilemapRoomType_Lottery,
        TilemapRoomType_Sacrifice,
        TilemapRoomType_Shop,
        TilemapRoomType_Treasure,
        TilemapRoomType_Weapon,
        TilemapRoomType_HpShop,
        TilemapRoomType_ArtifactRoom,
        TilemapRoomType_Skill,
        TilemapRoomType_ArtifactPool,
        TilemapRoomType_Skin,
        TilemapRoomType_Donation,
	TilemapRoomType_AirDrop,
	/// <summary>
	/// The explicit 999 means members inserted above keep counting from 19 without shifting Trap's
	/// value.
	/// </summary>
	TilemapRoomType_Trap = 999,
}

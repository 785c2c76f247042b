/*
 * Marks a terrain zone as a room. On activation, after the base minimap update, it also sends a
 * room-guide notification that carries this room's type.
 */
using UnityEngine;

public class TilemapRoom : TilemapTerrain
{
    public TilemapRoomType tilemapRoomType;

    public override void Initialization(int index, Vector2 size, Vector2 offset)
    {
        base.Initialization(index, size, offset);
        TilemapTerrainType = TilemapTerrainType.TilemapTerrainType_Room;
    }

    protected override void ActiveZone()
    {
        base.ActiveZone();
        Singleton<UINotify>.Get().SendNotification(UIEvent.RoomGuide, tilemapRoomType);
    }
}

/*
 * Sets up a terrain trigger zone, then marks it as path terrain once the base setup has run.
 */
using UnityEngine;

public class TilemapPath : TilemapTerrain
{
    public override void Initialization(int index, Vector2 size, Vector2 offset)
    {
        base.Initialization(index, size, offset);
        TilemapTerrainType = TilemapTerrainType.TilemapTerrainType_Path;
    }
}

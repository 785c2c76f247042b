/*
 * Declares the serializable data for saved room layouts. TilemapData describes one room's tiles,
 * traps and key positions. TrapData stores one trap's transform as separate floats plus its typed
 * properties. TrapProperty holds one value per instance, and TilemapDatas collects room types,
 * rooms and trap data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class TilemapData
{
    public int level;
    public TilemapRoomType tilemapRoomType;
    public int[] groundTilebaseId;
    public Vector3IntData groundTilemapPos;
    public int[] groundDecorationTilebaseId;
    public Vector3IntData groundDecorationTilemapPos;
    public Vector3IntData wallTilemapPos;
    public Vector3IntData holeTilemapPos;
    public TrapData[] trapDatas;
    public Vector3Data pillarPos;
    public Vector3Data treasurePos;
    public int width;
    public int height;
    public Vector3Data safePos;
    public Vector3Data safeSize;
}

[Serializable]
public class TrapData
{
    public int id;
    public float posX;
    public float posY;
    public float rotX;
    public float rotY;
    public float rotZ;
    public float scaleX;
    public float scaleY;
    /// <summary>
    /// A System.Type field recording which trap component the entry belongs to.
    /// </summary>
    public Type trapType;
    public List<TrapProperty> trapProperties;
}

[Serializable]
public class TrapProperty
{
    /// <summary>
    /// Each constructor fills only the field for its own kind and leaves every other field at its
    /// default. A reader must know which kind a property holds.
    /// </summary>
    public float floatValue = default;
    public float vectorXValue = default;
    public float vectorYValue = default;
    public float vectorZValue = default;
    public bool boolValue = default;
    public TrapDirection trapDirectionValue = default;
    public TrapLaserOperationMode trapLaserOperationModeValue = default;

    public TrapProperty(float floatValue)
    {
        this.floatValue = floatValue;
    }

    /// <summary>
    /// The vector is split into three floats so each component serializes as a plain field.
    /// </summary>
    public TrapProperty(Vector3 vectorValue)
    {
        vectorXValue = vectorValue.x;
        vectorYValue = vectorValue.y;
        vectorZValue = vectorValue.z;
    }

    public TrapProperty(bool boolValue)
    {
        this.boolValue = boolValue;
    }

    public TrapProperty(TrapDirection trapDirectionValue)
    {
        this.trapDirectionValue = trapDirectionValue;
    }

    public TrapProperty(TrapLaserOperationMode trapLaserOperationModeValue)
    {
        this.trapLaserOperationModeValue = trapLaserOperationModeValue;
    }
}


[Serializable]
public class TilemapDatas
{
    public List<TilemapRoomType> tilemapRoomTypes;
    public List<TilemapData> tilemapDatas;
    public Map<int, TilemapData> trapDatas;

    /// <summary>
    /// Creates all three collections empty, so a newly built instance has no null lists.
    /// </summary>
    public TilemapDatas()
    {
        tilemapRoomTypes = new List<TilemapRoomType>();
        tilemapDatas = new List<TilemapData>();
        trapDatas = new Map<int, TilemapData>();
    }
}

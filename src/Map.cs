using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

/// <summary>
/// Dictionary used across the game. Serializable so that BinaryFormatter can read it inside
/// tilemap.data.
/// </summary>
[Serializable]
public class Map<TKey, TValue> : Dictionary<TKey, TValue>
{
    public Map()
    {
    }

    protected Map(SerializationInfo info, StreamingContext context) : base(info, context)
    {
    }
}

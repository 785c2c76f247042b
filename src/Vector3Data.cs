using System;

/// <summary>
/// Cell positions of one tilemap layer in tilemap.data, as parallel x and y arrays.
/// </summary>
[Serializable]
public class Vector3IntData
{
    public int[] posX;
    public int[] posY;
}

/// <summary>
/// World positions (or sizes) in tilemap.data, as parallel x and y arrays.
/// </summary>
[Serializable]
public class Vector3Data
{
    public float[] posX;
    public float[] posY;
}

// Stand-in for the Super Fast Soft Shadows plug-in (SFLight, SFPolygon): 2D lights and shadow
// casters. Nothing is lit or shadowed; the components only hold what src/ sets.
using UnityEngine;

/// <summary>A 2D light; src/ only switches it on and off through enabled.</summary>
public class SFLight : MonoBehaviour
{
}

/// <summary>A shadow-casting outline, in the object's local space.</summary>
public class SFPolygon : MonoBehaviour
{
    public Vector2[] verts = new Vector2[0];
}

// Stand-in for the NGUI plug-in: the NGUITools helpers that src/ calls, working on the engine
// stand-in's hierarchy.
using System.Collections.Generic;
using UnityEngine;

public static class NGUITools
{
    /// <summary>Gives every descendant of t (not t itself) the layer.</summary>
    public static void SetChildLayer(Transform t, int layer)
    {
        for (int i = 0; i < t.childCount; i++)
        {
            Transform child = t.GetChild(i);
            child.gameObject.layer = layer;
            SetChildLayer(child, layer);
        }
    }

    /// <summary>
    /// Destroys every child of t. They are detached at once, so t reads as childless straight
    /// away; the objects themselves go at the end of the frame, as Destroy does.
    /// </summary>
    public static void DestroyChildren(Transform t)
    {
        var children = new List<Transform>();
        for (int i = 0; i < t.childCount; i++) children.Add(t.GetChild(i));
        foreach (Transform child in children)
        {
            child.SetParent(null, false);
            Object.Destroy(child.gameObject);
        }
    }
}

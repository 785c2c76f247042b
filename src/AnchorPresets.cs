using UnityEngine;

/// <summary>
/// Anchor layouts for RectTransform.SetAnchor.
/// </summary>
public enum AnchorPresets
{
    MiddleCenter,
    BottomLeft
}

public static class RectTransformExtensions
{
    /// <summary>
    /// Moves both anchors to the preset point, e.g. BottomLeft puts them at (0, 0).
    /// </summary>
    public static void SetAnchor(this RectTransform source, AnchorPresets preset)
    {
        Vector2 point = preset == AnchorPresets.BottomLeft ? Vector2.zero : new Vector2(0.5f, 0.5f);
        source.anchorMin = point;
        source.anchorMax = point;
    }
}

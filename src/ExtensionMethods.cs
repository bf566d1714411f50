using UnityEngine;

public static class ExtensionMethods
{
    /// <summary>
    /// Maps value from the range from1..to1 onto from2..to2, e.g. 2 in 0..4 gives 0.5 in 0..1.
    /// </summary>
    public static float Remap(this float value, float from1, float to1, float from2, float to2)
    {
        return (value - from1) / (to1 - from1) * (to2 - from2) + from2;
    }
}

public static class AnchorModifier
{
    /// <summary>
    /// Sets the anchors and puts the rect back where it was, so only its anchored position changes.
    /// </summary>
    public static void SetAnchorsWithoutMoving(RectTransform rectTransform, Vector2 anchorMin, Vector2 anchorMax)
    {
        var position = rectTransform.position;
        rectTransform.anchorMin = anchorMin;
        rectTransform.anchorMax = anchorMax;
        rectTransform.position = position;
    }
}

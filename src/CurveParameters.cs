using System;
using UnityEngine;

/// <summary>
/// Shape of the hand's arc: height and rotation curves over a card's normalized place in the
/// hand, with their influences.
/// </summary>
[Serializable]
public class CurveParameters
{
    public AnimationCurve positioning;
    public float positioningInfluence;
    public AnimationCurve rotation;
    public float rotationInfluence;
}

// Stand-in for the Unity engine's AnimationCurve: keys joined by straight lines.
using System;

namespace UnityEngine;

public struct Keyframe
{
    public float time, value;
    public Keyframe(float time, float value) => (this.time, this.value) = (time, value);
}

[Serializable]
public class AnimationCurve
{
    [SerializeField] Keyframe[] keys = new Keyframe[0];

    public AnimationCurve() { }
    public AnimationCurve(params Keyframe[] keys) => this.keys = keys;

    // Linear between keys, flat before the first and after the last.
    public float Evaluate(float time)
    {
        if (keys.Length == 0)
        {
            return 0;
        }
        if (time <= keys[0].time)
        {
            return keys[0].value;
        }
        for (int i = 1; i < keys.Length; i++)
        {
            Keyframe a = keys[i - 1], b = keys[i];
            if (time <= b.time)
            {
                return b.time > a.time ? a.value + (b.value - a.value) * (time - a.time) / (b.time - a.time) : b.value;
            }
        }
        return keys[keys.Length - 1].value;
    }
}

// Stand-in for the Unity engine's Transform and RectTransform: hierarchy and plain position values.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public class Transform : Component
{
    [SerializeField] Vector3 localEuler;
    Transform parentT;
    internal readonly List<Transform> children = new();

    [field: SerializeField] public Vector3 localPosition { get; set; }
    [field: SerializeField] public Vector3 localScale { get; set; } = Vector3.one;
    public Transform parent => parentT;
    public Transform root => parentT == null ? this : parentT.root;
    public int childCount => children.Count;
    public Transform GetChild(int index) => children[index];
    public int GetSiblingIndex() => parentT == null ? 0 : parentT.children.IndexOf(this);
    public void SetAsFirstSibling() => SetSiblingIndex(0);
    public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

    public void SetSiblingIndex(int index)
    {
        if (parentT != null)
        {
            parentT.children.Remove(this);
            parentT.children.Insert(Math.Clamp(index, 0, parentT.children.Count), this);
        }
    }

    // This transform and its parents up to the root.
    internal IEnumerable<Transform> SelfAndParents()
    {
        for (Transform t = this; t != null; t = t.parentT)
        {
            yield return t;
        }
    }

    // Leaves the parent without moving anything (for destruction).
    internal void Detach()
    {
        parentT?.children.Remove(this);
        parentT = null;
    }

    public void SetParent(Transform p) => SetParent(p, true);

    public void SetParent(Transform p, bool worldPositionStays)
    {
        if (p != null && p.SelfAndParents().Contains(this))
        {
            return;   // cannot move under itself
        }
        Vector3 pos = position, euler = eulerAngles, scale = lossyScale;
        Detach();
        parentT = p;
        p?.children.Add(this);
        if (worldPositionStays)
        {
            position = pos;
            eulerAngles = euler;
            localScale = Div(scale, p == null ? Vector3.one : p.lossyScale);
        }
        Lifecycle.Wake(gameObject);
    }

    // Parents scale, then turn about z (the board is flat), then move their children.
    public Vector3 position
    {
        get => parentT == null ? localPosition : parentT.position + TurnZ(Vector3.Scale(parentT.lossyScale, localPosition), parentT.eulerAngles.z);
        set => localPosition = parentT == null ? value : Div(TurnZ(value - parentT.position, -parentT.eulerAngles.z), parentT.lossyScale);
    }

    // Euler angles read back in 0..360, as the engine gives them.
    public Vector3 localEulerAngles
    {
        get => Normalize(localEuler);
        set => localEuler = value;
    }

    // World angles are the sum of the local ones up the chain.
    public Vector3 eulerAngles
    {
        get => Normalize(parentT == null ? localEuler : parentT.eulerAngles + localEuler);
        set => localEuler = Normalize(parentT == null ? value : value - parentT.eulerAngles);
    }

    internal Vector3 lossyScale => parentT == null ? localScale : Vector3.Scale(parentT.lossyScale, localScale);
    public Vector3 up => TurnZ(Vector3.up, eulerAngles.z);

    // Moves along the object's own axes.
    public void Translate(Vector3 translation) => position += TurnZ(translation, eulerAngles.z);

    static Vector3 Div(Vector3 a, Vector3 b) => new(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
    static Vector3 Normalize(Vector3 e) => new(Mathf.Repeat(e.x, 360), Mathf.Repeat(e.y, 360), Mathf.Repeat(e.z, 360));

    static Vector3 TurnZ(Vector3 v, float degrees)
    {
        float c = MathF.Cos(degrees * MathF.PI / 180), s = MathF.Sin(degrees * MathF.PI / 180);
        return new(v.x * c - v.y * s, v.x * s + v.y * c, v.z);
    }
}

// Every object carries one; anchors, pivot and size are plain values.
public class RectTransform : Transform
{
    [field: SerializeField] public Vector2 sizeDelta { get; set; } = new(100, 100);
    [field: SerializeField] public Vector2 anchorMin { get; set; } = new(0.5f, 0.5f);
    [field: SerializeField] public Vector2 anchorMax { get; set; } = new(0.5f, 0.5f);
    [field: SerializeField] public Vector2 pivot { get; set; } = new(0.5f, 0.5f);

    // The offset from the anchors, taken as the local x and y.
    public Vector2 anchoredPosition
    {
        get => localPosition;
        set => localPosition = new Vector3(value.x, value.y, localPosition.z);
    }
}

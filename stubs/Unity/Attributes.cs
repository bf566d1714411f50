// Stand-in for the Unity engine's script attributes (serialization, inspector, execution order).
using System;

namespace UnityEngine;

[AttributeUsage(AttributeTargets.Field)]
public sealed class SerializeField : Attribute { }

[AttributeUsage(AttributeTargets.Field)]
public sealed class HideInInspector : Attribute { }

[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
public sealed class HeaderAttribute : Attribute
{
    public HeaderAttribute(string header) { }
}

[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
public sealed class SpaceAttribute : Attribute
{
    public SpaceAttribute() { }
    public SpaceAttribute(float height) { }
}

[AttributeUsage(AttributeTargets.Class)]
public sealed class CreateAssetMenuAttribute : Attribute { }

// Scripts with a lower order get their messages first.
[AttributeUsage(AttributeTargets.Class)]
public sealed class DefaultExecutionOrder : Attribute
{
    public readonly int order;
    public DefaultExecutionOrder(int order) => this.order = order;
}

// Stand-in for the EditorAttributes inspector package (inspector-only, no behaviour).
using System;

namespace EditorAttributes;

[AttributeUsage(AttributeTargets.Field)]
public sealed class ButtonField : Attribute
{
    public ButtonField(string functionName, string buttonLabel = "", float buttonHeight = 18) { }
}

[AttributeUsage(AttributeTargets.Field)]
public sealed class HideField : Attribute
{
    public HideField(string conditionName) { }
}

// An empty field type that only carries a drawer.
[Serializable]
public struct Void { }

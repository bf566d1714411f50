// Stand-in for UnityEngine.Object: names, "destroyed equals null", Instantiate, Destroy.
namespace UnityEngine;

public class Object
{
    static int lastId;
    internal readonly int id = ++lastId;   // creation order
    internal bool destroyed;
    string objectName = "";

    public virtual string name
    {
        get => objectName;
        set => objectName = value;
    }

    public static bool operator ==(Object a, Object b)
    {
        bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
        return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
    }

    public static bool operator !=(Object a, Object b) => !(a == b);
    public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;
    public override bool Equals(object other) => other is Object o ? this == o : other is null && destroyed;
    public override int GetHashCode() => id;
    public override string ToString() => name + " (" + GetType().FullName + ")";

    // Copies the object's whole tree under parent; the copy is woken before it returns.
    public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Clone(original, parent);

    // Takes effect at the end of the frame.
    public static void Destroy(Object obj) => Lifecycle.doomed.Add(obj);

    // Keeps the root object across scene loads.
    public static void DontDestroyOnLoad(Object target)
    {
        GameObject go = target as GameObject ?? (target as Component)?.gameObject;
        if (go.transform.parent != null)
        {
            Debug.Log("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
        }
        go.keep = go.transform.parent == null;
    }
}

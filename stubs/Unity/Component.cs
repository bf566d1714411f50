// Stand-in for the Unity engine's Component and Behaviour base classes.
namespace UnityEngine;

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;

    // A component's name is its object's name.
    public override string name
    {
        get => gameObject.name;
        set => gameObject.name = value;
    }

    public T GetComponent<T>() => gameObject.GetComponent<T>();
    public bool CompareTag(string tag) => gameObject.tag == tag;
}

public class Behaviour : Component
{
    [field: SerializeField] public bool enabled { get; set; } = true;
    internal bool isActiveAndEnabled => enabled && gameObject.activeInHierarchy;
}

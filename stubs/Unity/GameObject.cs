// Stand-in for the Unity engine's GameObject (no renderer): name, tag, active flag, components.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public sealed class GameObject : Object
{
    internal readonly List<Component> components = new();
    internal bool prefab;   // root made by Engine.CreatePrefab
    internal bool keep;     // root kept by DontDestroyOnLoad

    public GameObject(string name)
    {
        this.name = name;
        transform = new RectTransform();
        Attach(transform);
        Lifecycle.objects.Add(this);
    }

    public string tag { get; set; } = "Untagged";
    public Transform transform { get; }
    public bool activeSelf { get; private set; } = true;
    public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

    // In a loaded scene: not destroyed and not part of a prefab.
    internal bool InScene => !destroyed && !transform.root.gameObject.prefab;

    public void SetActive(bool value)
    {
        activeSelf = value;
        if (value)
        {
            Lifecycle.Wake(this);
        }
    }

    public bool CompareTag(string t) => tag == t;

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

    public Component AddComponent(Type type)
    {
        if (typeof(Transform).IsAssignableFrom(type))
        {
            return transform;   // every object already has a RectTransform
        }
        Component c = Attach((Component)Activator.CreateInstance(type, true));
        Serializer.SetDefaults(c);
        Lifecycle.Wake(this);
        return c;
    }

    // Adds a component without waking it.
    internal Component Attach(Component c)
    {
        c.gameObject = this;
        components.Add(c);
        if (c is MonoBehaviour mb)
        {
            Lifecycle.Register(mb);
        }
        return c;
    }

    // First object with that name that is active in a loaded scene.
    public static GameObject Find(string name) => Lifecycle.objects.FirstOrDefault(go => go.name == name && go.InScene && go.activeInHierarchy);
}

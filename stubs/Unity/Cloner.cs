// Stand-in for the Unity engine's Object.Instantiate: copies an object tree with its components.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

internal static class Cloner
{
    internal static Object Clone(Object original, Transform parent)
    {
        // A null original throws a NullReferenceException here, unlike Unity's Instantiate, which
        // throws an ArgumentException saying the object to instantiate is null.
        GameObject source = original as GameObject ?? ((Component)original).gameObject;
        var map = new Dictionary<Object, Object>();
        GameObject copy;
        Lifecycle.holdWake++;
        try
        {
            copy = CopyTree(source, parent, map);
            copy.name = source.name + "(Clone)";
            foreach (var (from, to) in map.Where(pair => pair.Key is Component).ToList())
            {
                Serializer.CopyFields(from, to, map);
            }
        }
        finally
        {
            Lifecycle.holdWake--;
        }
        Lifecycle.Wake(copy);
        return map[original];
    }

    // Makes the objects and empty components first, so every reference can be remapped.
    static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
    {
        var go = new GameObject(source.name) { tag = source.tag };
        go.SetActive(source.activeSelf);
        map[source] = go;
        go.transform.SetParent(parent, false);
        foreach (Component c in source.components)
        {
            map[c] = c is Transform ? go.transform : go.Attach((Component)System.Activator.CreateInstance(c.GetType(), true));
        }
        foreach (Transform child in source.transform.children)
        {
            CopyTree(child.gameObject, go.transform, map);
        }
        return go;
    }
}

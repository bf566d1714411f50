// Stand-in for the Unity engine's assets: ScriptableObject, Sprite, Resources (no art ships).
namespace UnityEngine;

public class ScriptableObject : Object { }

public class Sprite : Object { }

public static class Resources
{
    // No asset files exist, so nothing is ever found.
    public static T Load<T>(string path) where T : Object => null;
}

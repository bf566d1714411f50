// Stand-in for the engine's player loop internals: script messages, coroutines, destruction.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

internal static class Lifecycle
{
    internal static readonly List<GameObject> objects = new();
    internal static readonly List<Coroutine> coroutines = new();
    internal static readonly List<Object> doomed = new();   // destroyed at the end of the frame
    static readonly List<MonoBehaviour> behaviours = new();
    static bool loading, sorted;
    internal static int holdWake;   // set while Instantiate builds a copy

    internal static void Reset()
    {
        objects.Clear();
        coroutines.Clear();
        doomed.Clear();
        behaviours.Clear();
        loading = false;
        holdWake = 0;
    }

    // Replaces the loaded scenes, but for DontDestroyOnLoad roots; Awake waits for the whole scene.
    internal static void Load(Action build)
    {
        objects.Where(go => go.transform.parent == null && go.InScene && !go.keep).ToList().ForEach(Destroy);
        Sweep();
        loading = true;
        try
        {
            build();
        }
        finally
        {
            loading = false;
        }
        WakeAll(objects.Where(go => go.transform.parent == null));
    }

    internal static void Register(MonoBehaviour mb)
    {
        mb.BindMessages();
        behaviours.Add(mb);
        sorted = false;
    }

    static int ByOrder(MonoBehaviour a, MonoBehaviour b) => a.order != b.order ? a.order.CompareTo(b.order) : a.id.CompareTo(b.id);
    static bool Runs(MonoBehaviour mb) => !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy && mb.gameObject.InScene;

    // Start for scripts not started yet, Update, then the coroutines.
    internal static void Tick()
    {
        if (!sorted)
        {
            behaviours.Sort(ByOrder);
            sorted = true;
        }
        MonoBehaviour[] all = behaviours.ToArray();
        foreach (MonoBehaviour mb in all.Where(mb => mb.awoken && !mb.started && Runs(mb)))
        {
            mb.started = true;
            Call(mb.start);
        }
        foreach (MonoBehaviour mb in all.Where(mb => mb.started && mb.update != null && Runs(mb)))
        {
            Call(mb.update);
        }
        Array.ForEach(coroutines.ToArray(), co => co.Tick());
        coroutines.RemoveAll(co => co.done);
    }

    // Awake for the scripts under go not woken yet, unless a scene is being built or go is not live.
    internal static void Wake(GameObject go) => WakeAll(new[] { go });

    static void WakeAll(IEnumerable<GameObject> roots)
    {
        if (loading || holdWake > 0)
        {
            return;
        }
        var list = new List<MonoBehaviour>();
        roots.Where(go => go.InScene && go.activeInHierarchy).ToList().ForEach(go => Collect(go.transform, list));
        list.Sort(ByOrder);
        foreach (MonoBehaviour mb in list.Where(mb => !mb.awoken && !mb.destroyed && mb.gameObject.activeInHierarchy))
        {
            mb.awoken = true;
            Call(mb.awake);
        }
    }

    static void Collect(Transform t, List<MonoBehaviour> list)
    {
        if (t.gameObject.activeSelf)
        {
            list.AddRange(t.gameObject.components.OfType<MonoBehaviour>().Where(mb => !mb.awoken));
            t.children.ForEach(child => Collect(child, list));
        }
    }

    // A script's exception is printed, as the engine logs it, and the loop goes on.
    internal static void Call(Action a)
    {
        try
        {
            a?.Invoke();
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    internal static void EndOfFrame()
    {
        while (doomed.Count > 0)
        {
            Object[] batch = doomed.Where(o => !(o is null)).ToArray();
            doomed.Clear();
            Array.ForEach(batch, Destroy);
        }
        Sweep();
    }

    // A transform goes only with its object.
    static void Destroy(Object o)
    {
        if (o is GameObject go)
        {
            go.transform.Detach();
            Kill(go);
        }
        else if (!(o is Transform))
        {
            (o as Component)?.gameObject.components.Remove((Component)o);
            o.destroyed = true;
        }
    }

    static void Kill(GameObject go)
    {
        go.destroyed = true;
        go.components.ForEach(c => c.destroyed = true);
        go.transform.children.ForEach(child => Kill(child.gameObject));
    }

    static void Sweep()
    {
        objects.RemoveAll(go => go.destroyed);
        behaviours.RemoveAll(mb => mb.destroyed);
    }
}

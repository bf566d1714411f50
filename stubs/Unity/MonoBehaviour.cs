// Stand-in for the Unity engine's MonoBehaviour: script messages found by name, coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine;

public class MonoBehaviour : Behaviour
{
    internal bool awoken, started;
    internal Action awake, start, update;
    internal int order;

    // Runs to the first yield at once; the frame loop goes on with the rest.
    public Coroutine StartCoroutine(IEnumerator routine)
    {
        var co = new Coroutine(this, routine);
        co.Step();
        if (!co.done)
        {
            Lifecycle.coroutines.Add(co);
        }
        return co;
    }

    static readonly Dictionary<Type, MethodInfo[]> messages = new();

    // Binds Awake, Start and Update: the most derived declaration of each wins, private or not.
    internal void BindMessages()
    {
        Type type = GetType();
        if (!messages.TryGetValue(type, out MethodInfo[] found))
        {
            found = new[] { Find(type, "Awake"), Find(type, "Start"), Find(type, "Update") };
            messages[type] = found;
        }
        awake = Bind(found[0]);
        start = Bind(found[1]);
        update = Bind(found[2]);
        order = type.GetCustomAttribute<DefaultExecutionOrder>(true)?.order ?? 0;
    }

    Action Bind(MethodInfo m) => m == null ? null : (Action)m.CreateDelegate(typeof(Action), this);

    static MethodInfo Find(Type t, string name)
    {
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        for (; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
        {
            MethodInfo m = t.GetMethod(name, flags, null, Type.EmptyTypes, null);
            // Only void methods bind, so an IEnumerator Start never runs, unlike Unity, which runs
            // it as a coroutine.
            if (m != null && m.ReturnType == typeof(void))
            {
                return m;
            }
        }
        return null;
    }
}

public sealed class Coroutine
{
    readonly MonoBehaviour owner;
    readonly IEnumerator routine;
    internal bool done;
    int waitFrame;
    float waitUntil;

    internal Coroutine(MonoBehaviour owner, IEnumerator routine)
    {
        this.owner = owner;
        this.routine = routine;
    }

    // Called each frame by the loop; stops with its object.
    internal void Tick()
    {
        if (!owner || !owner.gameObject.activeInHierarchy)
        {
            done = true;
        }
        else if (Time.frameCount >= waitFrame && Time.time >= waitUntil)
        {
            Step();
        }
    }

    internal void Step()
    {
        try
        {
            done = !routine.MoveNext();
        }
        catch (Exception e)
        {
            done = true;
            Debug.LogException(e);
            return;
        }
        waitFrame = Time.frameCount + 1;
        // Any other yielded value, even a nested IEnumerator or Coroutine, waits just one frame;
        // Unity waits for a nested routine to finish.
        waitUntil = routine.Current is WaitForSeconds w ? Time.time + w.seconds : 0;
    }
}

public sealed class WaitForSeconds
{
    internal readonly float seconds;
    public WaitForSeconds(float seconds) => this.seconds = seconds;
}

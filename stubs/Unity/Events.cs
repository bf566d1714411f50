// Stand-in for UnityEngine.Events: UnityEvent and UnityEvent<T> with runtime listeners.
using System.Collections.Generic;

namespace UnityEngine.Events;

public delegate void UnityAction();
public delegate void UnityAction<T0>(T0 arg0);

public abstract class UnityEventBase { }

public class UnityEvent : UnityEventBase
{
    readonly List<UnityAction> listeners = new();
    public void AddListener(UnityAction call) => listeners.Add(call);

    /// <summary>
    /// Runs only AddListener callbacks; Unity also runs persistent listeners set in the inspector.
    /// </summary>
    public void Invoke()
    {
        foreach (UnityAction a in listeners.ToArray())
        {
            a();
        }
    }
}

public class UnityEvent<T0> : UnityEventBase
{
    readonly List<UnityAction<T0>> listeners = new();
    public void AddListener(UnityAction<T0> call) => listeners.Add(call);

    public void Invoke(T0 arg0)
    {
        foreach (UnityAction<T0> a in listeners.ToArray())
        {
            a(arg0);
        }
    }
}

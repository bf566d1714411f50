// Host side of the engine stand-in: scenes, prefabs, the frame loop, input dispatch, inspection.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using DG.Tweening;
using TMPro;
using UnityEngine.EventSystems;

namespace UnityEngine;

public static class Engine
{
    static readonly Dictionary<string, Action> scenes = new();
    static MainThreadContext context;
    static bool inFrame;
    static string pendingScene;
    static GameObject hovered;

    // Resets all state and makes the calling thread the main thread.
    public static void Init()
    {
        Lifecycle.Reset();
        scenes.Clear();
        DOTween.tweens.Clear();
        inFrame = false;
        pendingScene = null;
        hovered = null;
        Time.Reset();
        Screen.Reset();
        Input.mousePosition = Vector3.zero;
        SynchronizationContext.SetSynchronizationContext(context = new MainThreadContext());
    }

    public static void RegisterScene(string name, Action build) => scenes[name] = build;

    // Replaces the loaded scenes (all but DontDestroyOnLoad roots) by the registered one.
    public static void LoadScene(string name)
    {
        if (!scenes.TryGetValue(name, out Action build))
        {
            Debug.Log($"Scene '{name}' couldn't be loaded because it has not been registered.");
            return;
        }
        Lifecycle.Load(build);
    }

    // Inside a frame the load waits for the frame's end, as the engine loads on the next frame.
    internal static void RequestScene(string name)
    {
        pendingScene = name;
        if (!inFrame)
        {
            LoadPending();
        }
    }

    static void LoadPending()
    {
        string scene = pendingScene;
        pendingScene = null;
        if (scene != null)
        {
            LoadScene(scene);
        }
    }

    // A root outside every scene: never found, woken or updated.
    public static GameObject CreatePrefab(string name) => new GameObject(name) { prefab = true };

    public static void Frame()
    {
        inFrame = true;
        Time.Advance();
        context?.Drain();
        Lifecycle.Tick();
        DOTween.Step(Time.deltaTime);
        Lifecycle.EndOfFrame();
        inFrame = false;
        LoadPending();
    }

    public static void RunFor(float seconds) => RunUntil(() => false, seconds);

    // About 60 frames a second until done or the time is up.
    public static bool RunUntil(Func<bool> done, float timeoutSeconds)
    {
        var clock = Stopwatch.StartNew();
        while (!done())
        {
            if (clock.Elapsed.TotalSeconds >= timeoutSeconds)
            {
                return false;
            }
            double start = clock.Elapsed.TotalMilliseconds;
            Frame();
            Thread.Sleep(Math.Max(1, (int)(16.7 - (clock.Elapsed.TotalMilliseconds - start))));
        }
        return true;
    }

    // First object of that name in the loaded scenes, active ones first.
    public static GameObject Find(string name)
    {
        var all = Lifecycle.objects.Where(go => go.name == name && go.InScene).ToList();
        return all.FirstOrDefault(go => go.activeInHierarchy) ?? all.FirstOrDefault();
    }

    // One line per object of the subtree: name, active flag and any text.
    public static string Describe(GameObject go)
    {
        var sb = new StringBuilder();
        Describe(go, "", sb);
        return sb.ToString();
    }

    static void Describe(GameObject go, string indent, StringBuilder sb)
    {
        sb.Append(indent).Append(go.name).Append(go.activeSelf ? " [active]" : " [inactive]");
        foreach (Component c in go.components)
        {
            string text = c is TMP_Text t ? t.text : (c as TMP_InputField)?.text;
            sb.Append(text == null ? "" : " \"" + text + "\"");
        }
        sb.AppendLine();
        foreach (Transform child in go.transform.children)
        {
            Describe(child.gameObject, indent + "  ", sb);
        }
    }

    // ---- input: handlers on the object or, failing that, its nearest ancestor that has one ----

    public static void PointerDown(GameObject go) => Send<IPointerDownHandler>(go, At(go, go), (h, e) => h.OnPointerDown(e));
    public static void PointerUp(GameObject go) => Send<IPointerUpHandler>(go, At(go, go), (h, e) => h.OnPointerUp(e));

    public static void Click(GameObject go)
    {
        PointerDown(go);
        PointerUp(go);
        Send<IPointerClickHandler>(go, At(go, go), (h, e) => h.OnPointerClick(e));
    }

    // The pointer ends over target; the drop reaches it before the drag ends, as in the engine.
    public static void Drag(GameObject go, GameObject target)
    {
        PointerEventData e = At(go, target);
        Input.mousePosition = e.position;
        Send<IBeginDragHandler>(go, e, (h, d) => h.OnBeginDrag(d));
        Send<IDragHandler>(go, e, (h, d) => h.OnDrag(d));
        Send<IDropHandler>(target, e, (h, d) => h.OnDrop(d));
        Send<IEndDragHandler>(go, e, (h, d) => h.OnEndDrag(d));
    }

    // Exit for the object the pointer left, enter for the new one, then move.
    public static void Hover(GameObject go, Vector2 position)
    {
        var e = new PointerEventData { position = position, pointerCurrentRaycast = new RaycastResult { gameObject = go } };
        Input.mousePosition = position;
        if (hovered != go)
        {
            Send<IPointerExitHandler>(hovered, e, (h, d) => h.OnPointerExit(d));
            hovered = go;
            Send<IPointerEnterHandler>(go, e, (h, d) => h.OnPointerEnter(d));
        }
        Send<IPointerMoveHandler>(go, e, (h, d) => h.OnPointerMove(d));
    }

    static PointerEventData At(GameObject go, GameObject over) => new PointerEventData
    {
        position = (over ? over : go).transform.position,
        pointerCurrentRaycast = new RaycastResult { gameObject = over },
    };

    // Hidden objects (inactive, or under a CanvasGroup that blocks raycasts off) get no events.
    static void Send<T>(GameObject go, PointerEventData e, Action<T, PointerEventData> call)
    {
        if (!go || !go.InScene || !go.activeInHierarchy || go.transform.SelfAndParents().Any(t => t.GetComponent<CanvasGroup>()?.blocksRaycasts == false))
        {
            return;
        }
        foreach (Transform t in go.transform.SelfAndParents())
        {
            var found = t.gameObject.components.OfType<T>().Where(h => (h as Behaviour)?.isActiveAndEnabled != false).ToList();
            found.ForEach(h => Lifecycle.Call(() => call(h, e)));
            if (found.Count > 0)
            {
                return;
            }
        }
    }
}

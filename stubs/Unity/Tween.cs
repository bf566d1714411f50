// Stand-in for DOTween's core: tweens run by the frame loop, eases, ids, kill and complete.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DG.Tweening;

// Unset is DOTween's default ease, OutQuad.
public enum Ease { Unset, InBack, OutBack, InExpo, OutExpo, InOutExpo }

public enum RotateMode { Fast, FastBeyond360 }

public delegate void TweenCallback();

public class Tween
{
    readonly Object target;
    readonly float duration;
    readonly Func<bool, Action<float>> begin;   // reads the start value, gives the setter
    Action<float> apply;
    float elapsed;
    Ease ease;
    bool relative;
    internal object id;
    internal bool dead;
    TweenCallback onComplete;

    internal Tween(Object target, float duration, Func<bool, Action<float>> begin)
    {
        this.target = target;
        this.duration = duration;
        this.begin = begin;
        DOTween.tweens.Add(this);
    }

    public Tween SetEase(Ease e) => With(() => ease = e);
    public Tween SetId(object tweenId) => With(() => id = tweenId);
    public Tween OnComplete(TweenCallback action) => With(() => onComplete = action);
    public Tween SetRelative() => With(() => relative = true);   // the end value is added to the start

    Tween With(Action set)
    {
        set();
        return this;
    }

    internal bool Matches(object targetOrId) => Equals(id, targetOrId) || ReferenceEquals(target, targetOrId);

    // Advances by dt; gives false once finished or its target is gone.
    internal bool Step(float dt)
    {
        if (!target)
        {
            return false;
        }
        apply ??= begin(relative);
        elapsed += dt;
        if (elapsed >= duration)
        {
            Complete();
            return false;
        }
        apply(Eased(elapsed / duration));
        return true;
    }

    internal void Complete()
    {
        if (!target)
        {
            return;
        }
        apply ??= begin(relative);
        apply(1);
        Lifecycle.Call(() => onComplete?.Invoke());
    }

    // Penner's easing curves; t runs 0..1.
    float Eased(float t) => ease switch
    {
        Ease.InBack => t * t * (2.70158f * t - 1.70158f),
        Ease.OutBack => 1 + (t - 1) * (t - 1) * (2.70158f * (t - 1) + 1.70158f),
        Ease.InExpo => t == 0 ? 0 : MathF.Pow(2, 10 * t - 10),
        Ease.OutExpo => t == 1 ? 1 : 1 - MathF.Pow(2, -10 * t),
        Ease.InOutExpo => t == 0 || t == 1 ? t : t < 0.5f ? MathF.Pow(2, 20 * t - 10) / 2 : (2 - MathF.Pow(2, 10 - 20 * t)) / 2,
        _ => t * (2 - t),   // OutQuad
    };
}

public static class DOTween
{
    internal static readonly List<Tween> tweens = new();

    // Called once a frame by the engine loop.
    internal static void Step(float dt)
    {
        foreach (Tween t in tweens.ToArray())
        {
            t.dead = t.dead || !t.Step(dt);
        }
        tweens.RemoveAll(t => t.dead);
    }

    // Stops the tweens with that id or target, first sending them to their end if asked.
    public static int Kill(object targetOrId, bool complete = false)
    {
        List<Tween> hit = tweens.FindAll(t => !t.dead && t.Matches(targetOrId));
        foreach (Tween t in hit)
        {
            t.dead = true;
            tweens.Remove(t);
            if (complete)
            {
                t.Complete();
            }
        }
        return hit.Count;
    }

    // Sends the tweens with that id or target to their end and calls their OnComplete.
    public static int Complete(object targetOrId) => Kill(targetOrId, true);
}

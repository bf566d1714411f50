// Stand-in for DOTween's DO... shortcuts on transforms, UI graphics, sprites and texts.
using System;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace DG.Tweening;

public static class ShortcutExtensions
{
    static readonly System.Random shake = new();

    // The value follows path(start value, relative) as the eased time runs from 0 to 1.
    static Tween Run<T>(Object target, float duration, Func<T> get, Action<T> set, Func<T, bool, Func<float, T>> path) =>
        new Tween(target, duration, rel =>
        {
            Func<float, T> at = path(get(), rel);
            return e => set(at(e));
        });

    static Tween To(Object target, Func<float> get, Action<float> set, float end, float duration) =>
        Run(target, duration, get, set, (from, rel) => e => from + ((rel ? from + end : end) - from) * e);

    static Tween To(Object target, Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration) =>
        Run(target, duration, get, set, (from, rel) => e => Vector3.LerpUnclamped(from, rel ? from + end : end, e));

    static Tween To(Object target, Func<Color> get, Action<Color> set, Color end, float duration) =>
        Run(target, duration, get, set, (from, rel) => e => Color.LerpUnclamped(from, end, e));

    // Shrinking swings about the start; it ends where it started.
    static Tween Punch(Object target, Func<Vector3> get, Action<Vector3> set, Vector3 punch, float duration, int vibrato) =>
        Run(target, duration, get, set, (from, rel) => e => from + punch * (MathF.Sin(e * MathF.PI * vibrato) * (1 - e)));

    public static Tween DOScale(this Transform t, float end, float duration) => t.DOScale(Vector3.one * end, duration);
    public static Tween DOScale(this Transform t, Vector3 end, float duration) => To(t, () => t.localScale, v => t.localScale = v, end, duration);
    public static Tween DOLocalMove(this Transform t, Vector3 end, float duration) => To(t, () => t.localPosition, v => t.localPosition = v, end, duration);

    // Fast takes the short way round each axis; FastBeyond360 turns the full amount.
    public static Tween DOLocalRotate(this Transform t, Vector3 end, float duration, RotateMode mode = RotateMode.Fast) =>
        Run(t, duration, () => t.localEulerAngles, v => t.localEulerAngles = v, (from, rel) =>
        {
            Vector3 to = rel ? from + end : end;
            if (!rel && mode == RotateMode.Fast)
            {
                to = new Vector3(Mathf.LerpAngle(from.x, to.x, 1), Mathf.LerpAngle(from.y, to.y, 1), Mathf.LerpAngle(from.z, to.z, 1));
            }
            return e => Vector3.LerpUnclamped(from, to, e);
        });

    /// <summary>
    /// In this stub, elasticity is ignored by all three punch shortcuts. In DOTween it sets how far
    /// the punch swings back past the start value.
    /// </summary>
    public static Tween DOPunchPosition(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1) =>
        Punch(t, () => t.localPosition, v => t.localPosition = v, punch, duration, vibrato);

    public static Tween DOPunchRotation(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1) =>
        Punch(t, () => t.localEulerAngles, v => t.localEulerAngles = v, punch, duration, vibrato);

    public static Tween DOPunchScale(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1) =>
        Punch(t, () => t.localScale, v => t.localScale = v, punch, duration, vibrato);

    // Random nearby points, closer as it ends; it ends where it started.
    public static Tween DOShakePosition(this Transform t, float duration, float strength = 1, int vibrato = 10) =>
        Run(t, duration, () => t.localPosition, v => t.localPosition = v, (from, rel) => e =>
        {
            float a = (float)shake.NextDouble() * MathF.PI * 2;
            return from + new Vector3(MathF.Cos(a), MathF.Sin(a), 0) * (strength * (1 - e));
        });

    public static Tween DOAnchorPos(this RectTransform t, Vector2 end, float duration) =>
        To(t, () => t.anchoredPosition, v => t.anchoredPosition = v, end, duration);

    public static Tween DOAnchorPosX(this RectTransform t, float end, float duration) =>
        To(t, () => t.anchoredPosition.x, x => t.anchoredPosition = new Vector2(x, t.anchoredPosition.y), end, duration);

    public static Tween DOAnchorPosY(this RectTransform t, float end, float duration) =>
        To(t, () => t.anchoredPosition.y, y => t.anchoredPosition = new Vector2(t.anchoredPosition.x, y), end, duration);

    public static Tween DOSizeDelta(this RectTransform t, Vector2 end, float duration) => To(t, () => t.sizeDelta, v => t.sizeDelta = v, end, duration);
    public static Tween DOColor(this Graphic g, Color end, float duration) => To(g, () => g.color, c => g.color = c, end, duration);
    public static Tween DOFade(this Graphic g, float end, float duration) => To(g, () => g.color.a, a => g.color = Alpha(g.color, a), end, duration);
    public static Tween DOFade(this SpriteRenderer r, float end, float duration) => To(r, () => r.color.a, a => r.color = Alpha(r.color, a), end, duration);
    public static Tween DOFillAmount(this Image i, float end, float duration) => To(i, () => i.fillAmount, f => i.fillAmount = f, end, duration);

    static Color Alpha(Color c, float a) => new(c.r, c.g, c.b, a);
}

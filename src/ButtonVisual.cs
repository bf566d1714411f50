/*
 * Gives a UI element hover feedback: its border starts transparent, pointer entry punches the
 * scale and fades the border in, and pointer exit returns scale and border to rest.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ButtonVisual : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField] private Image borderLine;

    private void Awake()
    {
        borderLine.color = new Color32(255, 255, 255, 0);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        transform.DOPunchScale(Vector3.one * 0.045f, 0.25f, 5).SetEase(Ease.OutExpo);
        borderLine.DOFade(1, 0.25f).SetEase(Ease.OutExpo).SetId("border_line_tween");
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        // Killing the tagged fade first stops an unfinished fade-in from competing with the
        // fade-out below.
        DOTween.Kill("border_line_tween");
        transform.DOScale(Vector3.one, 0.15f);
        borderLine.DOFade(0, 0.15f);
    }
}

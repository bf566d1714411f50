/*
 * A tooltip panel shown and hidden through its CanvasGroup. SetText sizes the panel, fills the
 * text and shows it. ResetText clears and hides it, and Awake calls ResetText so the panel starts
 * hidden.
 */
using TMPro;
using UnityEngine;

public class KeywordPopup : MonoBehaviour
{
    [SerializeField] TextMeshProUGUI text;
    private CanvasGroup canvasGroup;
    private RectTransform rectTransform;

    private void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
        canvasGroup = GetComponent<CanvasGroup>();
        ResetText();
    }

    public void SetText(string txt)
    {
        // Text containing "Tộc" gets a width of 132, and any other text gets 335; the height is
        // kept.
        rectTransform.sizeDelta = txt.Contains("Tộc") ? new Vector2(132, rectTransform.sizeDelta.y) : new Vector2(335, rectTransform.sizeDelta.y);
        text.text = txt;
        canvasGroup.alpha = 1f;
        canvasGroup.interactable = true;
        canvasGroup.blocksRaycasts = true;
    }

    public void ResetText()
    {
        text.text = "";
        canvasGroup.alpha = 0f;
        canvasGroup.interactable = false;
        canvasGroup.blocksRaycasts = false;
    }

    public void Move(Vector3 pos)
    {
        transform.position = pos;
    }

    public void AdjustLine()
    {
    }
}

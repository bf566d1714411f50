/*
 * Lets a button cancel target choosing for the card held by SkillPopupCanvas, and shows or hides
 * itself through a CanvasGroup.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResetButton : MonoBehaviour {
    private Button button;
    private CanvasGroup canvasGroup;

    private void Awake() {
        button = GetComponent<Button>();
        button.onClick.AddListener(CancelChoosingTarget);
        canvasGroup = GetComponent<CanvasGroup>();
    }

    /// <summary>
    /// Hides the popup first, then puts the selected card back and clears its skill flag; cards
    /// that also implement IDiscard are told to stop discarding.
    /// </summary>
    void CancelChoosingTarget() {
        SkillPopupCanvas.Instance.Hide();
        SkillPopupCanvas.Instance.selectedCard.AnimateCardWhenStopChoosingTarget();
        SkillPopupCanvas.Instance.selectedCard.isUsingSkill = false;
        if (SkillPopupCanvas.Instance.selectedCard is IDiscard discard) {
            discard.StopDiscarding();
        }
    }

    /// <summary>
    /// Alpha, interactable and blocksRaycasts change together, so the hidden button can neither be
    /// seen nor clicked.
    /// </summary>
    public void Show() {
        canvasGroup.alpha = 1;
        canvasGroup.interactable = true;
        canvasGroup.blocksRaycasts = true;
    }

    public void Hide() {
        canvasGroup.alpha = 0;
        canvasGroup.interactable = false;
        canvasGroup.blocksRaycasts = false;
    }
}

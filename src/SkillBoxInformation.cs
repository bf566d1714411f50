/*
 * Fills a skill text box from CardData and resizes it to fit the wrapped text. SetSkill shows the
 * main or sub skill according to the box's skillType, or the spell text for non-hero cards, and
 * hides the box by alpha when that hero skill string is empty. ShowSkillWhenChoosing instead picks
 * whichever hero skill CardHolderManager currently allows. Both end in AdjustTextHeight, which
 * counts lines after a forced mesh update.
 */
using Cards;
using TMPro;
using UnityEngine;

public class SkillBoxInformation : MonoBehaviour {
    private enum SkillType {
        Main,
        Sub
    }

    [SerializeField] private SkillType skillType;
    [SerializeField] private TextMeshProUGUI contentText;
    private CanvasGroup canvasGroup;
    private RectTransform rectTransform;

    private void Awake() {
        canvasGroup = GetComponent<CanvasGroup>();
        rectTransform = GetComponent<RectTransform>();
        contentText.ForceMeshUpdate();
    }

    public void ShowSkillWhenChoosing(CardData cardData) {
        // A hero prefers its main skill, then its sub skill; if neither may be used, it falls
        // through to the spell text.
        if (cardData.cardType == TypeOfCard.Hero) {
            if (CardHolderManager.Instance.PlayerCanUseMainSkill()) {
                contentText.text = "Kĩ năng chính: " + cardData.mainSkill;
                AdjustTextHeight();
                return;
            }
            if (CardHolderManager.Instance.PlayerCanUseSubSkill()) {
                contentText.text = "Kĩ năng phụ: " + cardData.subSkill;
                AdjustTextHeight();
                return;
            }
        }
        contentText.text = cardData.spellSkill ?? "";
        AdjustTextHeight();
    }

    public void SetSkill(CardData cardData) {
        if (cardData.cardType == TypeOfCard.Hero) {
            switch (skillType) {
                case SkillType.Main:
                    contentText.text = "Kĩ năng chính: " + cardData.mainSkill;
                    // Only an empty string hides the box; the alpha comes back when a later card
                    // has the skill.
                    if (cardData.mainSkill == "") ShowUnusable();
                    else ShowUsable();
                    break;
                case SkillType.Sub:
                    contentText.text = "Kĩ năng phụ: " + cardData.subSkill;
                    if (cardData.subSkill == "") ShowUnusable();
                    else ShowUsable();
                    break;
                default:
                    break;
            }
        }
        else {
            ShowUsable();
            contentText.text = cardData.spellSkill ?? "";
        }
        AdjustTextHeight();
    }

    private void AdjustTextHeight() {
        // The mesh is rebuilt so that textInfo reflects the new text before lines are counted.
        // Each line after the first adds 30 to the base height of 74 at width 510: three lines
        // give 134, while zero or one line gives 74.
        contentText.ForceMeshUpdate();
        var lineCount = contentText.textInfo.lineCount;
        float additionalHeight = (lineCount - 1) * 30;
        rectTransform.sizeDelta = lineCount > 1 ? new Vector2(510, 74 + additionalHeight) : new Vector2(510, 74);
    }

    public void ShowUsable() {
        canvasGroup.alpha = 1;
    }

    public void ShowUnusable() {
        canvasGroup.alpha = 0;
    }
}

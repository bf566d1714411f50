using UnityEngine;

/// <summary>
/// Popup for a card's skill: shows its text with the confirm and cancel buttons, and passes the
/// targets the player taps to the selected card while target choosing is on.
/// </summary>
public class SkillPopupCanvas : MonoBehaviour
{
    public static SkillPopupCanvas Instance { get; private set; }

    // Kept after Hide, since the buttons read it once the popup is hidden.
    public Card selectedCard;
    // Turned on by the selected card's StartChoosingTarget, off by Hide or the last target.
    public bool canChooseTarget;

    [SerializeField] private SkillBoxInformation skillBoxInformation;
    [SerializeField] private ConfirmButton confirmButton;
    [SerializeField] private ResetButton resetButton;

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        Hide();
    }

    public void ShowNormal(Card card, bool showConfirm, bool showCancel)
    {
        selectedCard = card;
        skillBoxInformation.ShowSkillWhenChoosing(card.cardData);
        skillBoxInformation.ShowUsable();

        if (showConfirm) confirmButton.Show();
        else confirmButton.Hide();

        if (showCancel) resetButton.Show();
        else resetButton.Hide();
    }

    public void Hide()
    {
        canChooseTarget = false;
        skillBoxInformation.ShowUnusable();
        confirmButton.Hide();
        resetButton.Hide();
    }

    /// <summary>
    /// A valid target goes to the selected card here and to its copy on the opponent's side, so
    /// both resolve the same chain.
    /// </summary>
    public async void ChooseTarget(Card card)
    {
        var sourceCard = selectedCard;
        if (sourceCard is not ITarget source || !source.IsTargetValid(card)) return;

        var choosing = source.ChooseTarget(card);
        // The last target ends the choosing before any wait, so a quick second tap is not taken.
        if (source.target.Count >= source.targetCount) canChooseTarget = false;
        await choosing;
        await NakamaServer.Instance.ServerRPC_ChooseTarget(sourceCard.cardData, card.cardData);
    }
}

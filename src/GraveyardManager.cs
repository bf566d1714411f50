using DG.Tweening;
using UnityEngine;

/// <summary>
/// Takes dead non-hero cards off the board (or out of the hand) to their side's graveyard. Holder
/// card lists are left alone: their owners clear them.
/// </summary>
public class GraveyardManager : MonoBehaviour
{
    public static GraveyardManager Instance { get; private set; }

    [SerializeField] private Graveyard playerGraveyard;
    [SerializeField] private Graveyard opponentGraveyard;

    private void Awake()
    {
        Instance = this;
    }

    public void SendToGraveyard(Card card)
    {
        var graveyard = card.cardData.isPlayer ? playerGraveyard.transform : opponentGraveyard.transform;
        // The slot's holder leaves the board holder (freeing it) and slides onto the graveyard; the
        // visual, moved there too, follows it.
        card.slot.parent.SetParent(graveyard);
        card.slot.parent.DOAnchorPos(Vector2.zero, 0.25f).SetEase(Ease.OutExpo);
        card.slot.cardVisual.transform.SetParent(graveyard);
    }
}

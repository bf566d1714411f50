/*
 * Shows one entry in the effect chain, coloured blue for player cards and red for opponent cards.
 * Resolve plays a grow and a punch, then destroys the entry about 200 ms later; an entry marked by
 * Disable is destroyed at once instead. Clicking an entry finds its position in the chain
 * manager's marker list and shows the card stored at the same index.
 */
using Cards;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Threading.Tasks;
public class ChainEffect : MonoBehaviour, IPointerClickHandler
{
    private RectTransform rectTransform;
    private Canvas canvas;
    [SerializeField] private Image image;
    private CardData cardData;
    private bool disabled; // true when this card is a cancelled spell card

    private void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
        canvas = GetComponent<Canvas>();

    }

    public void Initialize(CardData cardData)
    {
        this.cardData = cardData;
        SetColor(cardData.isPlayer);
        // Numbered from the sibling index, so the third child is named "Effect_# 3".
        name = $"Effect_# {transform.GetSiblingIndex() + 1}";
        Debug.Log("Connected effect card for this card is " + cardData.name);
    }

    private void SetColor(bool isPlayer)
    {
        if(isPlayer) {
            image.color = new Color32(0, 132, 255, 255);
        } else {
            image.color = new Color32(253, 74, 63, 255);
        }
    }    

    /// <summary>
    /// async void, so callers can't await it; the object is destroyed only after the delay, when
    /// the method resumes.
    /// </summary>
    public async void Resolve()
    {
        // Spell card is cancelled:
        if(disabled)
        {
            Destroy(gameObject);
            return;
        }
        
        transform.DOScale(1.15f, 0.15f).SetEase(Ease.OutBack);
        transform.DOPunchRotation(Vector3.forward * 5, 0.15f, 10, 1).SetEase(Ease.OutBack);
        // Both tweens last 0.15 s, so the 200 ms wait lets them finish before the object goes.
        await Task.Delay(200);
        Destroy(this.gameObject);
    }

    public void Disable()
    {
        disabled = true;
        // Hides the entry right away, but the object stays in the scene until Resolve destroys it.
        gameObject.SetActive(false);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Relies on effectGameObjectsList and cardEffectsList sharing the same order; a marker
        // already resolved and removed from the list shows nothing.
        var index = PlaySceneManager.Instance.chainManager.effectGameObjectsList.FindIndex(t => t == this);
        if (index < 0) return;
        Card card = PlaySceneManager.Instance.chainManager.cardEffectsList[index];
        CardDetail.Instance.Show(card);
    }
}

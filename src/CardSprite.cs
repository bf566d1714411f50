/*
 * Drives a card's on-board sprite. Awake picks the starting face from isChampion. Initialize loads
 * the face sprite from Resources using a path built from the card type, shows health for heroes,
 * and turns heroes face-up. Flip rotates the card half a turn with DOTween and swaps the front and
 * back renderers partway through. The text helpers move healthText between a centred anchor and a
 * left-side anchor depending on whether subText holds a value. ChangeSortingOrder keeps the glow
 * one sorting step below the card.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.Rendering;
using TMPro;
using System.Collections;
using EditorAttributes;
using Cards;



public class CardSprite : MonoBehaviour
{
    /// <summary>
    /// True starts with the face renderer on; false starts with the back face on.
    /// </summary>
    [SerializeField] bool isChampion;

    [Header("Card Face And Back Face")]
    [SerializeField] SpriteRenderer cardSprite;
    [SerializeField] SpriteRenderer backFaceImage;
    [SerializeField] SpriteRenderer glow;

    [Header("UI")]
    [SerializeField] TextMeshProUGUI healthText;
    [SerializeField] TextMeshProUGUI subText;

    private float pointerEnterValue;
    private SortingGroup sortingGroup;
    [SerializeField, ButtonField("Flip", "", 18)] Void test;

    void Awake()
    {
        sortingGroup = GetComponent<SortingGroup>();

        if(isChampion)
        {
            cardSprite.enabled = true;
            backFaceImage.enabled = false;
        } else
        {
            cardSprite.enabled = false;
            backFaceImage.enabled = true;
        }
    }

    /// <summary>
    /// At zero or less, health and subtext are hidden. Otherwise only the number changes and the
    /// anchor stays where it is.
    /// </summary>
    public void Hero_OnTakeDamage(int health)
    {
        if(health <= 0)
        {
            healthText.gameObject.SetActive(false);
            HideSubText();
            return;
        }

        healthText.text = health.ToString();
    }
    /// <summary>
    /// Re-shows healthText centred at the top with a 20.8 upward offset, the same layout Initialize
    /// gives heroes.
    /// </summary>
    public void ChangeMainText(int health)
    {
        
        healthText.gameObject.SetActive(true);
        healthText.text = health.ToString();
        healthText.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 1f);
        healthText.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 1f);
        healthText.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0.5f);
        healthText.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 20.8f);
    }

    /// <summary>
    /// A nonzero value moves health to the top-left anchor at x 17 and shows the value beside it.
    /// Zero clears subText and puts health back in the centred layout.
    /// </summary>
    public void ShowSubText(int value)
    {
        healthText.GetComponent<RectTransform>().anchorMax = new Vector2(0f, 1);
        healthText.GetComponent<RectTransform>().anchorMin = new Vector2(0, 1);
        healthText.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0.5f);
        healthText.GetComponent<RectTransform>().anchoredPosition = new Vector2(17, 20.8f);
        subText.text = value.ToString();
        
        if(value == 0)
        {
            subText.text = "";
            healthText.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 1);
            healthText.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 1);
            healthText.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0.5f);
            healthText.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 20.8f);
        }
    }

    void HideSubText()
    {
        subText.text = "";
    }

    /// <summary>
    /// Needs the slot and its card set. healthText stays hidden unless the card is a Hero.
    /// </summary>
    public void Initialize(CardVisual cardVisual)
    {
        healthText.gameObject.SetActive(false);
        var cardType = cardVisual.Slot().card.GetCardData().cardType;
        string cardName = cardVisual.Slot().card.GetCardData().name;


        if(cardVisual.Slot().card.GetCardData().cardType == Cards.TypeOfCard.Hero)
        {
            healthText.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 1f);
            healthText.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 1f);
            healthText.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0.5f);
            healthText.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 20.8f);
            healthText.gameObject.SetActive(true);
            healthText.text = cardVisual.Slot().card.cardData.health.ToString();
        }
        

        string pathName = "";



        // Example: a Num card whose first trait is Dragon with power 3 loads
        // "Number_Cards/Dragon_3", using the enum name. Types not listed keep pathName empty.
        switch(cardType)
        {
            case Cards.TypeOfCard.Hero:
                pathName = "Hero_Cards/" + cardName;
                // Flip only starts the coroutine, so the faces swap about 0.115s later, after the
                // sprite below has already been assigned.
                Flip();
                // Heroes sit at sorting order 1. The ChangeSortingOrder call below then places
                // their glow at 0.
                sortingGroup.sortingOrder = 1;

                break;
            case Cards.TypeOfCard.Num:

                string targetCardTrait = cardVisual.Slot().card.cardData.trait[0].ToString();

                string pathPrefix = "Number_Cards/" + targetCardTrait + "_";

                int targetCardPower = cardVisual.Slot().card.GetCardData().power;

                pathName = pathPrefix + targetCardPower.ToString();

                break;

            case Cards.TypeOfCard.Spell:
                pathName = "Spell_Cards/" + cardName;

                break;

        }
        HideGlow();
        // Resources.Load returns null when no sprite exists at the path, which leaves the face
        // blank.
        cardSprite.sprite = Resources.Load<Sprite>(pathName);
        subText.text = "";
        // Keeps the card's order and puts the glow one below it.
        ChangeSortingOrder(sortingGroup.sortingOrder);
    }


    public void Flip()
    {
        StartCoroutine(FlippingCardRoutine());
    }

    IEnumerator FlippingCardRoutine()
    {
        // Adds 180 degrees around Y to the current rotation over 0.25s, so repeated flips keep
        // turning the same way.
        transform.DOLocalRotate(Vector3.up * 180, 0.25f).SetRelative();

        // Swapping faces near the edge-on point hides the switch. Two quick flips start two
        // rotations and two swaps, which end on the original face.
        yield return new WaitForSeconds(0.115f);

        SetTextAlpha(true);
        ChangeSprite();

    }

    void SetTextAlpha(bool show)
    {
    }

    public void FlipWhenPlayed(Card card)
    {
        // Only flagged cards flip. Spell cards are also marked flipped; other cards just turn.
        if(card.cardData.flipWhenPlayed)
        {
            Flip();
            SpellCard spellCard = card as SpellCard;
            if (spellCard != null)
            {
                spellCard.flipped = true;
            }
        }
    }

    public void ShowGlow()
    {
        // The renderer is enabled before fading in. HideGlow only fades alpha to 0 and leaves it
        // enabled.
        glow.enabled = true;
        glow.DOFade(1, 0.25f);
    }

    public void HideGlow()
    {
        glow.DOFade(0, 0.25f);
    }

    private void ChangeSprite()
    {
        if (cardSprite.enabled)
        {
            cardSprite.enabled = false;
            backFaceImage.enabled = true;
        }
        else
        {
            cardSprite.enabled = true;
            backFaceImage.enabled = false;
        }
    }

    public void ChangeScale(float amount, float duration, bool tween, Ease ease)
    {
        // Tweened scaling eases to the target size; otherwise the size is set instantly.
        if (tween)
        {
            transform.DOScale(Vector3.one * amount, duration).SetEase(ease);
        }
        else transform.localScale = Vector3.one * amount;
    }
    public void ChangeSortingOrder(int order)
    {
        this.sortingGroup.sortingOrder = order;
        glow.GetComponent<SortingGroup>().sortingOrder = order - 1;

    }


    /// <summary>
    /// Returns the face sprite loaded by Initialize; CardDetail shows it in its image.
    /// </summary>
    public Sprite GetSprite() => cardSprite.sprite;


}

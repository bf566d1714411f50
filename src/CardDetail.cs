/*
 * Fills a single on-screen detail panel from a Card and shows or hides it through the attached
 * CanvasGroup. Show makes the panel visible and clickable. It writes the name, an element-tinted
 * background, the sprite already loaded on the card's slot visual, the skill boxes, the trait
 * symbols and the description, with the layout chosen by card type. Hide makes it invisible and
 * gives the last shown card's slot back its ability to be clicked. Awake registers the instance
 * and hides the panel, so the CanvasGroup is cached before any Show or Hide call.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using EditorAttributes;
using DG.Tweening;
using UnityEngine.EventSystems;
using System.Text.RegularExpressions;
using System;

public class CardDetail : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to whichever panel awoke last; a second panel would silently replace the first.
    /// </summary>
    public static CardDetail Instance { get; private set; }

    [Header("Center Components")]
    [SerializeField] private Image cardElementBackground;

    [SerializeField] private CardDetailSymbol firstSymbol;
    [SerializeField] private CardDetailSymbol secondSymbol;

    [SerializeField] private TextMeshProUGUI cardName;
    [SerializeField] private TextMeshProUGUI cardDescription;
    [Space]
    [SerializeField] private Image cardImage;
    [SerializeField] private SkillBoxInformation mainSkillBox;
    [SerializeField] private SkillBoxInformation subSkillBox;

    CanvasGroup canvasGroup;

    [Space]
    [SerializeField] private Sprite[] traitSpriteHolder;
    [SerializeField] private Sprite[] symbolSpriteHolder;

    Card selectedCard;

    private void Awake()
    {
        Instance = this;

        canvasGroup = GetComponent<CanvasGroup>();

        // No card is selected yet, so Hide returns before touching any slot.
        Hide();
    }


    public void Show(Card card)
    {
        // A null card leaves the panel exactly as it was.
        if (card == null) return;

        selectedCard = card;
        canvasGroup.alpha = 1;
        canvasGroup.blocksRaycasts = true;
        canvasGroup.interactable = true;

        // Num cards build their title from power; every other type uses inGameName.
        cardName.text = (card.cardData.cardType == Cards.TypeOfCard.Num) ? $"Lá số {card.cardData.power}" : card.cardData.inGameName;

        // Set Element Background color
        cardElementBackground.color = ElementColor(card.GetCardData());
        // Reads the sprite already loaded by the card's CardSprite, so slot and cardVisual must be
        // set and Initialize must have run.
        cardImage.sprite = selectedCard.slot.cardVisual.CardSprite().GetSprite();

        switch(card.cardData.cardType)
        {
            case Cards.TypeOfCard.Num:
                mainSkillBox.ShowUnusable();
                subSkillBox.ShowUnusable();

                firstSymbol.SetDisabled();
                // Both the Num branch and the default branch read trait[0], so an empty trait list
                // throws here.
                secondSymbol.SetSymbol(false, card.cardData.trait[0]);

                cardDescription.text = "Lorem ipsum dolor sit amet, consectetur adipiscing elit. Fusce sed leo faucibus, semper metus ac, elementum enim. Ut dapibus ac libero quis dignissim. In auctor ultrices odio in tristique.";

                break;
            case Cards.TypeOfCard.Spell:
                cardDescription.text = card.GetCardData().spellSkill;

                mainSkillBox.ShowUnusable();
                subSkillBox.ShowUnusable();

                firstSymbol.SetDisabled();
                // Spell symbols are driven by spellType, with a fixed Dragon trait passed
                // alongside it.
                secondSymbol.SetSymbol(true, Cards.Trait.Dragon, card.cardData.spellType);
                break;
            default:
                mainSkillBox.SetSkill(card.GetCardData());
                subSkillBox.SetSkill(card.GetCardData());

                // With two or more traits only the first two are shown. With one trait the first
                // symbol is disabled and the trait goes in the second slot.
                if (card.cardData.trait.Count > 1)
                {
                    firstSymbol.SetEnabled();
                    firstSymbol.SetSymbol(false, card.cardData.trait[0]);
                    secondSymbol.SetSymbol(false, card.cardData.trait[1]);
                } else
                {
                    firstSymbol.SetDisabled();
                    secondSymbol.SetSymbol(false, card.cardData.trait[0]);
                }

                // An empty description falls back to fixed text; a null description would throw on
                // Length.
                cardDescription.text = (card.cardData.description.Length > 0) ? card.cardData.description :
                    "Lorem ipsum dolor sit amet, consectetur adipiscing elit. Fusce sed leo faucibus, semper metus ac, elementum enim. Ut dapibus ac libero quis dignissim. In auctor ultrices odio in tristique.";

                break;
        }

       
    }

    /// <summary>
    /// Maps each listed element to an opaque tint. Any other element returns default Color32, which
    /// is (0,0,0,0) and so fully transparent.
    /// </summary>
    Color32 ElementColor(Cards.CardData cardData)
    {
        Color32 color = new Color32();

        switch(cardData.element)
        {
            case Cards.Element.Fire:
                color = new Color32(216, 44, 0, 255);
                break;
            case Cards.Element.Metal:
                color = new Color32(58, 58, 58, 255);
                break;
            case Cards.Element.Water:
                color = new Color32(0, 123, 216, 255);
                break;
            case Cards.Element.Tree:
                color = new Color32(0, 135, 7, 255);
                break;
            case Cards.Element.Earth:
                color = new Color32(229, 181, 55, 255);
                break;
        }

        return color;
    }


    /// <summary>
    /// Puts a space before every capital, then trims. For example, "FireDragon" becomes " Fire
    /// Dragon" and then "Fire Dragon". Null or empty input is returned unchanged.
    /// </summary>
    public static string AddSpacesToPascalCase(string text)
    {
        if (string.IsNullOrEmpty(text))
            return text;

        string result = Regex.Replace(text, "([A-Z])", " $1").Trim();

        if (text.Length > 0 && char.IsUpper(text[0]))
        {
            result = result.TrimStart();
        }

        return result;
    }



    /// <summary>
    /// Hiding also stops the panel from taking raycasts. selectedCard is not cleared, so every
    /// later Hide sets that slot's canClick to true again.
    /// </summary>
    public void Hide()
    {
        canvasGroup.alpha = 0;
        canvasGroup.blocksRaycasts = false;
        canvasGroup.interactable = false;

        if (selectedCard == null) return;
        selectedCard.slot.canClick = true;
    }

}

/*
 * Shows a card's trait icon or spell-type icon. While the pointer moves over the icon, it places a
 * keyword popup just above the pointer with that icon's description. SetSymbol records which kind
 * of card the icon belongs to and picks the sprite by turning the enum into an array index.
 * OnPointerMove reads that recorded state later, so SetSymbol must run first for the popup text to
 * match the icon. SetDisabled and SetEnabled switch visibility and pointer hits together.
 */
using Cards;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
public class CardDetailSymbol : MonoBehaviour, IPointerMoveHandler
{
    /// <summary>
    /// Fetched in Awake, so SetSymbol and the enable toggles throw a null reference if they are
    /// called before this component has woken.
    /// </summary>
    private Image symbol;
    /// <summary>
    /// Read through SpellTypeSymbolIndex, so the entries must be in the order Burst, Setup,
    /// Counter, Continuous, Special, and the array needs five of them.
    /// </summary>
    [SerializeField] private Sprite[] spellTypeSymbols;
    /// <summary>
    /// Read through TraitIndex, so the entries must be in the order Human, Dragon, Fairy, Demon.
    /// </summary>
    [SerializeField] private Sprite[] traitSymbols;
    [SerializeField] private KeywordPopup popup;

    /// <summary>
    /// Only the field for the current kind of card is updated by SetSymbol; the other keeps its
    /// earlier value, and isSpellCard decides which one OnPointerMove reads.
    /// </summary>
    private Trait cardTrait;
    private SpellType spellCardType;
    private bool isSpellCard;



    private void Awake()
    {
        symbol = GetComponent<Image>();
    }

    /// <summary>
    /// The trait is ignored for spell cards, and spellType (which defaults to the enum's default
    /// value) is ignored for non-spell cards.
    /// </summary>
    public void SetSymbol(bool isSpell, Trait trait, SpellType spellType = default)
    {
        isSpellCard = isSpell;

        if (isSpell)
        {
            spellCardType = spellType;
            symbol.sprite = spellTypeSymbols[SpellTypeSymbolIndex(spellType)];
        }
        else
        {
            cardTrait = trait;
            symbol.sprite = traitSymbols[TraitIndex(trait)];            
        }

    }

    public void SetDisabled()
    {
        symbol.enabled = false;
        // Turning off the raycast target together with the image stops pointer moves from reaching
        // OnPointerMove while the icon is hidden.
        symbol.raycastTarget = false;
    }

    public void SetEnabled()
    {
        symbol.enabled = true;
        symbol.raycastTarget = true;
    }

    public void OnPointerMove(PointerEventData eventData)
    {
        // The popup moves and its text is set again on every move event, so it tracks the pointer;
        // a pointer at (400, 300) puts the popup at (400, 325).
        popup.transform.position = eventData.position + Vector2.up * 25f;
        popup.SetText(isSpellCard ? SpellTypeString(spellCardType) : TraitString(cardTrait));
    }

    private string TraitString(Trait trait)
    {
        // A trait with no case below returns this empty string, so the popup shows no text.
        string keyWord = "";

        switch (trait)
        {
            case Trait.Human: keyWord = "Nhân Tộc"; break;
            case Trait.Dragon: keyWord = "Long Tộc"; break;
            case Trait.Fairy: keyWord = "Tiên Tộc"; break;
            case Trait.Demon: keyWord = "Ma Tộc"; break;
        }

        return keyWord;
    }

    private string SpellTypeString(SpellType spellType)
    {
        // A spell type with no case below returns an empty string.
        string keyWord = "";

        switch (spellType)
        {
            case SpellType.Burst: keyWord = "Bài phép cực tốc: Không cần úp, hiệu ứng được thi triển lập tức"; break;
            case SpellType.Setup: keyWord = "Bài phép úp: Cần phải úp, lá bài phải chờ 1 vòng sau khi úp mới được sử dụng"; break;
            case SpellType.Continuous: keyWord = "Bài phép vĩnh cửu: Lá bài có hiệu ứng vĩnh cửu, sẽ mất khi bị tiêu diệt"; break;
            case SpellType.Counter: keyWord = "Bài phép khắc chế: Lá bài có hiệu ứng khắc chế, không cần úp"; break;
            case SpellType.Special: keyWord = "Bài phép đặc biệt"; break;
        }

        return keyWord;
    }

    private int SpellTypeSymbolIndex(SpellType spellType)
    {
        // An unlisted spell type falls back to index 0 and shows the first sprite.
        int index = 0;

        switch(spellType)
        {
            case SpellType.Burst: index = 0; break;
            case SpellType.Setup: index = 1; break;
            // Counter comes before Continuous here, which is not the order used by
            // SpellTypeString, so the sprite array follows this mapping.
            case SpellType.Counter: index = 2; break;
            case SpellType.Continuous: index = 3; break;
            case SpellType.Special: index = 4; break;
        }

        return index;
    }

    private int TraitIndex(Trait trait)
    {
        // An unlisted trait falls back to index 0, the first sprite.
        int index = 0;

        switch (trait)
        {
            case Trait.Human: index = 0; break;
            case Trait.Dragon: index = 1; break;
            case Trait.Fairy: index = 2; break;
            case Trait.Demon: index = 3; break;
        }

        return index;
    }

}

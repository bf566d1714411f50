/*
 * Acts as a drop target on the board. It keeps the cards played into it and decides, from those
 * cards and the hero's traits, whether a hero skill may fire. Number holders empty themselves at
 * each Draw phase by awaiting each card's death, after subscribing to the turn manager in Start.
 * IsAvailable counts transform children, while the skill checks read the cards list that AddCard
 * fills, so the two can disagree. The player checks add Demon exclusions and a hero level gate.
 * The opponent checks only need a shared trait and the right power.
 */
using Cards;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CardHolder : MonoBehaviour, IDropHandler
{
    /// <summary>
    /// OnDrop returns at once for any holder with this unset.
    /// </summary>
    [SerializeField] private bool isPlayer;

    [Header("Visual")]
    [SerializeField] protected List<Card> cards = new List<Card>();
    [SerializeField] public CardHolderType cardHolderType;
    public List<Card> Cards() { return cards; }

    private void Start()
    {
        // TurnManager.Instance must be set before this Start runs, or the subscription throws.
        TurnManager.Instance.OnPhaseChanged += KillWhenNewRound;
    }

    private async void KillWhenNewRound(Phase e)
    {
        // Only number holders are cleared, and only when the phase changes to Draw. Spell holders
        // keep their cards.
        if (cardHolderType != CardHolderType.Num) return;
        if (e != Phase.Draw) return;

        // Each card's Die is awaited in turn, so the deaths play one after another. The list is
        // cleared only after the last one finishes.
        foreach (Card c in cards)
        {
            await c.Die();
        }
        cards.Clear();
    }

    /// <summary>
    /// The count is of transform children, not of the cards list. A number slot takes a card while
    /// it has at most one child (a level 2 hero plays two), a spell slot while it has at most two.
    /// </summary>
    public bool IsAvailable()
    {
        switch (cardHolderType)
        {
            case CardHolderType.Num:
                if (transform.childCount <= 1) return true;
                else break;
            case CardHolderType.Spell:
                if (transform.childCount <= 2) return true;
                else break;
        }

        return false;
    }

    /// <summary>
    /// The main skill needs exactly one card: a NumberCard of power 6 whose first trait fits the
    /// hero. A Demon card needs a Demon hero. Human and Dragon cards need the same trait on a hero
    /// without Demon. A Fairy card works with a Human, Dragon or Fairy hero that lacks Demon.
    /// Example: a Human 6 with hero traits Human and Dragon returns true; the same card with hero
    /// traits Human and Demon returns false.
    /// </summary>
    public bool HeroCardCanUseMainSkill()
    {
        if (cards.Count != 1) return false;
        if(cards[0] is not NumberCard) return false;
        var playerTraits = CombatManager.Instance.GetPlayerHeroCard().cardData.trait;
        // Only the card's first trait is read, so the card's trait collection must hold at least
        // one entry.
        var cardTrait = cards[0].cardData.trait[0];
        if (cards[0].cardData.power != 6) return false;

        switch (cardTrait)
        {
            case Trait.Demon when playerTraits.Contains(Trait.Demon):
                Debug.Log("use main skill");
                return true;

            case Trait.Fairy when (playerTraits.Contains(Trait.Human) || playerTraits.Contains(Trait.Dragon) || playerTraits.Contains(Trait.Fairy)) && !playerTraits.Contains(Trait.Demon):
                Debug.Log("use main skill");
                return true;

            case Trait.Human when playerTraits.Contains(Trait.Human) && !playerTraits.Contains(Trait.Demon):
                Debug.Log("use main skill");
                return true;

            case Trait.Dragon when playerTraits.Contains(Trait.Dragon) && !playerTraits.Contains(Trait.Demon):
                Debug.Log("use main skill");
                return true;
        }
        Debug.Log("cant use main skill");
        return false;
    }

    /// <summary>
    /// The sub skill is closed to a level 1 hero. It needs exactly two cards of power 1, each
    /// passing the main skill's trait rule, except that a Fairy card passes even for a hero that
    /// also has Demon. The cards need not be NumberCards. Example: a level 2 Dragon hero with a
    /// Dragon 1 and a Fairy 1 sets pass1 and pass2 to true and returns true.
    /// </summary>
    public bool HeroCardCanUseSubSkill()
    {
        if (CombatManager.Instance.GetPlayerHeroCard().cardData.level == 1) return false;
        if (cards.Count != 2) return false;
        var playerTraits = CombatManager.Instance.GetPlayerHeroCard().GetCardData().trait;
        var cardTrait1 = cards[0].cardData.trait[0];
        var cardTrait2 = cards[1].cardData.trait[0];
        bool pass1 = false;
        bool pass2 = false;

        switch (cardTrait1)
        {
            case Trait.Demon when playerTraits.Contains(Trait.Demon):
                pass1 = true;
                break;

            case Trait.Fairy when playerTraits.Contains(Trait.Human) || playerTraits.Contains(Trait.Dragon) || playerTraits.Contains(Trait.Fairy):
                pass1 = true;
                break;

            case Trait.Human when playerTraits.Contains(Trait.Human) && !playerTraits.Contains(Trait.Demon):
                pass1 = true;
                break;

            case Trait.Dragon when playerTraits.Contains(Trait.Dragon) && !playerTraits.Contains(Trait.Demon):
                pass1 = true;
                break;
        }

        switch (cardTrait2)
        {
            case Trait.Demon when playerTraits.Contains(Trait.Demon):
                pass2 = true;
                break;

            case Trait.Fairy when playerTraits.Contains(Trait.Human) || playerTraits.Contains(Trait.Dragon) || playerTraits.Contains(Trait.Fairy):
                pass2 = true;
                break;

            case Trait.Human when playerTraits.Contains(Trait.Human) && !playerTraits.Contains(Trait.Demon):
                pass2 = true;
                break;

            case Trait.Dragon when playerTraits.Contains(Trait.Dragon) && !playerTraits.Contains(Trait.Demon):
                pass2 = true;
                break;
        }

        if (pass1 && pass2 && cards[0].cardData.power == 1 && cards[1].cardData.power == 1)
        {
            Debug.Log("hero can use sub skill");
            return true;
        }

        return false;
    }

    /// <summary>
    /// The opponent main skill is looser: one NumberCard of power 6 whose first trait appears
    /// anywhere in the opponent hero's traits, with no Demon exclusion.
    /// </summary>
    public bool OpponentHeroCardCanUseMainSkill()
    {
        if (cards.Count != 1) return false;
        var numberCard = cards[0] as NumberCard;
        if (numberCard == null) return false;
        if (CombatManager.Instance.GetOpponentHeroCard().GetCardData().trait.Contains(cards[0].GetCardData().trait[0])
            && numberCard.cardData.power == 6)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Needs two cards of power 1 whose first traits each appear in the opponent hero's traits. No
    /// level or NumberCard check is made here.
    /// </summary>
    public bool OpponentHeroCardCanUseSubSkill()
    {
        if (cards.Count != 2) return false;
        var heroTraits = CombatManager.Instance.GetOpponentHeroCard().GetCardData().trait;
        bool pass1 = (heroTraits.Contains(cards[0].GetCardData().trait[0]) && cards[0].cardData.power == 1);
        bool pass2 = (heroTraits.Contains(cards[1].GetCardData().trait[0]) && cards[1].cardData.power == 1);

        if (pass1 && pass2)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Only records the card for the skill checks. It does not reparent the card's object, so this
    /// call does not change IsAvailable.
    /// </summary>
    public void AddCard(Card card)
    {
        cards.Add(card);
    }

    public virtual void OnDrop(PointerEventData eventData)
    {
        // A holder that already has a child, or one not marked isPlayer, ends the drop at once.
        // Otherwise a drop outside the local turn only shows a notice. Beyond these checks this
        // base version does nothing; it is virtual so derived holders can add behaviour.
        if (transform.childCount > 0 || !isPlayer) return;

        if (!TurnManager.Instance.turnData.isMyTurn)
        {
            NotificationText.Instance.ShowNormal(new Notification() { description = "Ngươi không thể hành động trong lượt đối phương" });
            return;
        }
    }

    /// <summary>
    /// True for any non-Spell holder with at least one card in its list.
    /// </summary>
    public bool HasPlayedFirstNumberCard()
    {
        if(cardHolderType == CardHolderType.Spell) return false;
        if(cards.Count == 0) return false;
        else return true;
    }
}

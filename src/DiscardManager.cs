/*
 * Lets the player pick cards from their hand to discard for a card effect. StartDiscarding records
 * the source and target count and puts the hand in discarding mode. Picks are collected until that
 * count is reached. EndDiscarding then flips the source, sends the picks to the server and
 * destroys them. DiscardFromServer applies the other side's discard locally by object name.
 */
using EditorAttributes;
using System.Collections.Generic;
using UnityEngine;

public class DiscardManager : MonoBehaviour
{
    public static DiscardManager Instance { get; private set; }

    public Hand playerHand;

    public bool isDiscarding;

    public Card source;
    public List<Card> discardCards;
    public int targetCount;

    private void Awake()
    {
        // The scene must contain an object named "Hand (Player)" that has a Hand component.
        playerHand = GameObject.Find("Hand (Player)").GetComponent<Hand>();
        Instance = this;
    }

    public void StartDiscarding(int targetCount, Card source)
    {
        this.source = source;

        isDiscarding = true;

        this.targetCount = targetCount;
        playerHand.SetDiscardingMode();
    }

    public void ChooseForDiscarding(Card card)
    {
        discardCards.Add(card);

        // Ends only when the count exactly matches, so a targetCount of 0 or below never ends
        // discarding through here.
        if (discardCards.Count == targetCount)
        {
            EndDiscarding();
        }
    }

    public void StopDiscarding()
    {
        discardCards.Clear();

        isDiscarding = false;
        playerHand.ShrinkInCards();
    }

    public async void EndDiscarding()
    {
        // The source is flipped locally and on the server before the hand closes.
        source.slot.cardVisual.CardSprite().FlipWhenPlayed(source);

        await NakamaServer.Instance.ServerRPC_FlipCard(source.cardData);

        isDiscarding = false;

        playerHand.ShrinkInCards();

        if (source is IDiscard && source != null)
            (source as IDiscard).EndDiscarding();

        var discard = new NakamaServer.Discard()
        {
            discardCards = new List<string>()
        };

        // Only object names are sent; the receiver maps them back to its own objects.
        foreach (var item in discardCards)
        {
            discard.discardCards.Add(item.name);
        }

        await NakamaServer.Instance.ServerRPC_Discard(discard);

        // Cards die one at a time, and only after the server call has finished.
        foreach (var item in discardCards)
        {
            await item.Die();
        }
        discardCards.Clear();
    }

    public async void DiscardFromServer(NakamaServer.Discard discard)
    {
        List<string> discardCards = new List<string>();

        foreach (var item in discard.discardCards)
        {
            // Swaps the side word in each name, so "HeroCard_Player_X" becomes "HeroCard_Enemy_X"
            // and the sender's card is found as this client's enemy card.
            discardCards.Add(item.Replace("Player", "Enemy"));
        }

        foreach (var item in discardCards)
        {
            await GameObject.Find(item).GetComponent<Card>().Die();
        }
    }
}

/*
 * Spawns, draws and looks up cards for one side of the board, and applies card events received
 * from the server to the local scene. At Start it waits two seconds, then builds five hero cards
 * from GameManager data, choosing the first or second data set by this object's name. Hand cards
 * are drawn in order from a per-side data list. A running index both picks the next entry and
 * becomes the card's id. Server events name cards from the sender's view, so most lookups swap
 * Player and Enemy in the name before GameObject.Find.
 */
using Cards;
using EditorAttributes;
using Nakama;
using Nakama.TinyJson;
using System;
using System.Collections.Generic;
using UnityEngine;
using static CardManager;

public class CardManager : MonoBehaviour
{
    public bool isTesting;

    [Header("Card Data holders")]
    public CardInitializer[] heroCardInitializers;
    public List<HeroCard> heroCards;

    [Header("Spawning cards")]
    private const int cardSpawnedAtFirstRound = 5;
    public Transform deck;
    public Transform cardHolder;
    /// <summary>
    /// Slots spawned by this manager, in spawn order. The draw methods index into it with the
    /// side's card counter.
    /// </summary>
    public List<Slot> inHandCards = new List<Slot>();
    public GameObject cardInitializer;

    [Space]
    public int playerCurrentCardIndex;
    public int opponentCurrentCardIndex;

    [Space]
    public Transform tempHolder;

    /// <summary>
    /// These are inspector buttons that call the named methods; the fields only carry the
    /// attribute.
    /// </summary>
    [ButtonField(nameof(SpawnAndDraw_Player), "", 18f)]
    [SerializeField] private EditorAttributes.Void spawnAndDrawButton;

    [ButtonField(nameof(DrawAtFirstRound_Player), "", 18f)]
    [SerializeField] private EditorAttributes.Void spawnCardButton;

    [ButtonField(nameof(DrawAtFirstRound_Opponent), "", 18f)]
    [SerializeField] private EditorAttributes.Void spawnOpponentCardButton;

    [ButtonField(nameof(DrawAtFirstRound_Player), "", 18f)]
    [SerializeField] private EditorAttributes.Void drawFirst;

    public event System.EventHandler OnPlayCard;

    private async void Start()
    {
        playerCurrentCardIndex = 0;
        opponentCurrentCardIndex = 0;
        // Hero setup waits two seconds, so GameManager's hero data must be filled by then.
        await System.Threading.Tasks.Task.Delay(2000);
        InitializeHeroCard();
    }

    public async void CheckIfAllHeroDied()
    {
        var deadHeroCount = 0;
        foreach (HeroCard hero in heroCards)
        {
            if (hero.isDead)
                deadHeroCount++;
        }

        // The loss is reported only when exactly five heroes are dead. It shows the result locally
        // with false, then tells the server.
        if (deadHeroCount == 5)
        {
            UIManager.Instance.ShowResult(false);
            await NakamaServer.Instance.ServerRPC_ShowResult();
        }
    }

    private void InitializeHeroCard()
    {
        // The object's name chooses the side. The named side reads the first hero data set and
        // marks heroes as the player's; any other name reads the second set and marks them as not
        // the player's. Both loops need five data entries and five initializers.
        if (name == "=====Green_Side=====")
        {
            for (int index = 0; index < 5; index++)
            {
                var data = GameManager.Instance.heroCardDataFirst[index].cardData;
                // A new CardData is built for each hero with the source fields copied over, so
                // isPlayer can be set without touching GameManager's entry.
                var heroData = new CardData()
                {
                    cardType = data.cardType,
                    trait = data.trait,
                    element = data.element,
                    name = data.name,
                    inGameName = data.inGameName,
                    description = data.description,
                    id = data.id,
                    level = data.level,
                    parentName = data.parentName,
                    isPlayer = true,
                    userID = data.userID,
                    power = data.power,
                    spellSkill = data.spellSkill,
                    spellType = data.spellType,
                    mainSkill = data.mainSkill,
                    subSkill = data.subSkill,
                    health = data.health,
                    cardDebuffList = data.cardDebuffList,
                    showCancelButton = data.showCancelButton,
                    showConfirmButton = data.showConfirmButton,
                    flipWhenPlayed = data.flipWhenPlayed
                };
                heroCardInitializers[index].InitializeHeroCard(heroData);
            }
        }
        else
        {
            for (int index = 0; index < 5; index++)
            {
                var data = GameManager.Instance.heroCardDataSecond[index].cardData;
                var heroData = new CardData()
                {
                    cardType = data.cardType,
                    trait = data.trait,
                    element = data.element,
                    name = data.name,
                    inGameName = data.inGameName,
                    description = data.description,
                    id = data.id,
                    level = data.level,
                    parentName = data.parentName,
                    isPlayer = false,
                    userID = data.userID,
                    power = data.power,
                    spellSkill = data.spellSkill,
                    spellType = data.spellType,
                    mainSkill = data.mainSkill,
                    subSkill = data.subSkill,
                    health = data.health,
                    cardDebuffList = data.cardDebuffList,
                    showCancelButton = data.showCancelButton,
                    showConfirmButton = data.showConfirmButton,
                    flipWhenPlayed = data.flipWhenPlayed
                };
                heroCardInitializers[index].InitializeHeroCard(heroData);
            }
        }
    }

    /// <summary>
    /// Builds a card from received data, marked as not the player's and owned by the second player
    /// in the list, and draws it right away. Only the listed fields are carried over; inGameName,
    /// description and level are not. Unlike the spawn methods, it does not add the slot to
    /// inHandCards.
    /// </summary>
    public void CreateCard(CardData cardData)
    {
        var newCardObject = Instantiate(cardInitializer, deck);
        // The prefab's first child holds the CardInitializer and the Slot.
        var child = newCardObject.transform.GetChild(0);
        var newCard = child.GetComponent<CardInitializer>();
        var newSlot = newCard.GetComponent<Slot>();

        newCard.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

        CardData data = new CardData()
        {
            isPlayer = false,
            userID = NakamaServer.Instance.playerList.players[1].playerName,
            id = cardData.id,
            cardType = cardData.cardType,
            trait = cardData.trait,
            element = cardData.element,
            name = cardData.name,
            parentName = cardData.parentName,
            power = cardData.power,
            spellSkill = cardData.spellSkill,
            spellType = cardData.spellType,
            mainSkill = cardData.mainSkill,
            subSkill = cardData.subSkill,
            health = cardData.health,
            cardDebuffList = cardData.cardDebuffList
        };

        newCard.InitializeInHand(data);
        newSlot.GetDrawn();
    }

    public void SummonHeroCard(string cardName)
    {
        var heroCard = GameObject.Find(cardName).GetComponent<HeroCard>();
        Debug.Log(string.Format("Summoned card: {0}", heroCard));
        // The slot moves 35 units down in local space before the select event fires. The card is
        // then kept as the opponent's extra selected hero.
        heroCard.slot.transform.localPosition += Vector3.up * -35;
        heroCard.slot.OnSelectHeroCard.Invoke(heroCard.slot);

        CombatManager.Instance.additionalOpponentSelectedHeroCard = heroCard;
    }

    /// <summary>
    /// Runs five spawn-and-draw steps 250 ms apart, about 1.25 s in all. Because it is async void,
    /// the caller returns before the dealing ends.
    /// </summary>
    public async void DrawAtFirstRound_Player()
    {
        for (int i = 0; i < cardSpawnedAtFirstRound; i++)
        {
            SpawnCard_Player();
            DrawCard_Player();
            await System.Threading.Tasks.Task.Delay(250);
        }
    }

    public async void DrawAtFirstRound_Opponent()
    {
        for (int i = 0; i < cardSpawnedAtFirstRound; i++)
        {
            SpawnCard_Opponent();
            DrawCard_Opponent();
            await System.Threading.Tasks.Task.Delay(250);
        }
    }

    public void SpawnAndDraw_Player()
    {
        SpawnCard_Player();
        DrawCard_Player();
    }

    /// <summary>
    /// The spawn must come first: it raised the counter and appended the slot, so counter minus one
    /// is that slot, provided this list only gets this side's spawns. With the counter at zero the
    /// index is -1 and the list throws.
    /// </summary>
    private void DrawCard_Player()
    {
        inHandCards[playerCurrentCardIndex - 1].GetDrawn();
    }

    private void SpawnCard_Player()
    {
        // The data is read before the counter rises. Trace: with the counter at 0 it reads entry 0
        // and gives the card id 0; the counter becomes 1, and DrawCard_Player then draws
        // inHandCards[0].
        CardData data = GetCardData_Player();
        playerCurrentCardIndex++;
        var newCardObject = Instantiate(cardInitializer, deck);
        var child = newCardObject.transform.GetChild(0);
        var newCard = child.GetComponent<CardInitializer>();
        newCard.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        newCard.InitializeInHand(data);
        inHandCards.Add(newCard.GetComponent<Slot>());
    }

    private CardData GetCardData_Player()
    {
        var data = GameManager.Instance.cardDataListFirst[playerCurrentCardIndex].cardData;
        CardData cardData = new CardData()
        {
            cardType = data.cardType,
            trait = data.trait,
            element = data.element,
            name = data.name,
            inGameName = data.inGameName,
            description = data.description,
            id = data.id,
            parentName = data.parentName,
            isPlayer = data.isPlayer,
            userID = data.userID,
            power = data.power,
            spellSkill = data.spellSkill,
            spellType = data.spellType,
            mainSkill = data.mainSkill,
            subSkill = data.subSkill,
            health = data.health,
            cardDebuffList = data.cardDebuffList,
            showCancelButton = data.showCancelButton,
            showConfirmButton = data.showConfirmButton,
            flipWhenPlayed = data.flipWhenPlayed,
        };

        cardData.isPlayer = true;
        // The id comes from the spawn counter, replacing the data's own id. userID becomes the
        // first player's name when a server object exists; otherwise the copied userID stays.
        cardData.id = playerCurrentCardIndex;
        if (NakamaServer.Instance != null)
        {
            cardData.userID = NakamaServer.Instance.playerList.players[0].playerName;
        }

        return cardData;
    }

    public void SpawnAndDraw_Opponent()
    {
        SpawnCard_Opponent();
        DrawCard_Opponent();
    }

    private void DrawCard_Opponent()
    {
        inHandCards[opponentCurrentCardIndex - 1].GetDrawn();
    }

    /// <summary>
    /// Mirrors the player path, using the second data list, isPlayer false and the second player's
    /// name.
    /// </summary>
    private void SpawnCard_Opponent()
    {
        CardData data = GetCardData_Opponent();
        opponentCurrentCardIndex++;
        var newCardObject = Instantiate(cardInitializer, deck);

        var child = newCardObject.transform.GetChild(0);
        var newCard = child.GetComponent<CardInitializer>();
        newCard.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        newCard.InitializeInHand(data);
        inHandCards.Add(newCard.GetComponent<Slot>());
    }

    private CardData GetCardData_Opponent()
    {
        var data = GameManager.Instance.cardDataListSecond[opponentCurrentCardIndex].cardData;
        CardData cardData = new CardData()
        {
            cardType = data.cardType,
            trait = data.trait,
            element = data.element,
            name = data.name,
            inGameName = data.inGameName,
            description = data.description,
            id = data.id,
            parentName = data.parentName,
            isPlayer = data.isPlayer,
            userID = data.userID,
            power = data.power,
            spellSkill = data.spellSkill,
            spellType = data.spellType,
            mainSkill = data.mainSkill,
            subSkill = data.subSkill,
            health = data.health,
            cardDebuffList = data.cardDebuffList,
            showCancelButton = data.showCancelButton,
            showConfirmButton = data.showConfirmButton,
            flipWhenPlayed = data.flipWhenPlayed,
        };

        cardData.isPlayer = false;
        cardData.id = opponentCurrentCardIndex;
        if (NakamaServer.Instance != null)
        {
            cardData.userID = NakamaServer.Instance.playerList.players[1].playerName;
        }

        return cardData;
    }

    public async void DestroyCard(CardData cardData)
    {
        // The name is flipped between Player and Enemy based on isPlayer, so a card described from
        // the sender's side is found under its local name. The card's death is then awaited.
        var card = GameObject.Find(cardData.isPlayer ? CardDataConverter.CardName(cardData).Replace("Player", "Enemy") : CardDataConverter.CardName(cardData).Replace("Enemy", "Player")).GetComponent<Card>();
        await card.Die();
    }

    public async void CardTakeDamage(CardData cardData)
    {
        // Events whose userID is the local player's name are ignored. Otherwise the found hero's
        // TakeDamage is called with -1.
        if (NakamaServer.Instance != null && cardData.userID == NakamaServer.Instance.playerList.players[0].playerName) return;

        var card = GameObject.Find(cardData.isPlayer ? CardDataConverter.CardName(cardData).Replace("Player", "Enemy") : CardDataConverter.CardName(cardData).Replace("Enemy", "Player")).GetComponent<HeroCard>();
        Debug.Log(card);
        await card.TakeDamage(-1);
    }

    public async void CardChangeSubText(NakamaServer.CardChangeSubText data)
    {
        // This lookup uses the name as sent, with no Player/Enemy swap.
        var card = GameObject.Find(data.cardName).GetComponent<HeroCard>();
        Debug.Log(card, gameObject);
        card.slot.cardVisual.CardSprite().ShowSubText(data.value);
    }
    
    public async void HuntCard(CardData cardData)
    {
        // Uses the same skip rule and name swap as CardTakeDamage, then treats the HeroCard as an
        // IHuntedHandler.
        if (NakamaServer.Instance != null && cardData.userID == NakamaServer.Instance.playerList.players[0].playerName) return;

        var card = GameObject.Find(cardData.isPlayer ? CardDataConverter.CardName(cardData).Replace("Player", "Enemy") : CardDataConverter.CardName(cardData).Replace("Enemy", "Player")).GetComponent<HeroCard>();
        Debug.Log(card);
        ((IHuntedHandler)card).GetHunted();
    }

    public void SendEvent_OpponentPlayCard(CardData cardData)
    {
        // Only Player is swapped to Enemy here, so this expects names written from the sender's
        // own side. The card then moves into the found holder through the server drop path.
        var parentName = cardData.parentName.Replace("Player", "Enemy");
        CardHolder cardHolder = GameObject.Find(parentName).GetComponent<CardHolder>();
        var playCardName = CardDataConverter.CardName(cardData).Replace("Player", "Enemy");
        Debug.Log(playCardName);
        Card card = GameObject.Find(playCardName).GetComponent<Card>();
        card.slot.GetDroppedToNewParent_Server(cardHolder);
    }

    /// <summary>
    /// Raises OnPlayCard for listeners and does nothing when none has subscribed.
    /// </summary>
    public void CardManager_OnPlayCard()
    {
        OnPlayCard?.Invoke(this, EventArgs.Empty);
    }

    public delegate void OpponentPlayCardDelegate(CardData cardData);
    public event OpponentPlayCardDelegate OnOpponentPlayCard;
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Cards;
using Nakama;
using Nakama.TinyJson;
using NakamaRuntime;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace NakamaRuntime
{
    /// <summary>
    /// One op code per match message.
    /// </summary>
    public static class OpCodes
    {
        public const long ShowResult = 1, PlaceCard = 2, SetCombatState = 3, PassTurn = 4, PassSelectedHeroCardData = 5,
            ProgressToNextPhase = 6, GetDiceResult = 7, FlipCard = 8, SpawnChainEffect = 9, Discard = 10, SendHeroData = 11,
            CompletePhase = 12, ChooseTarget = 13, HuntCard = 14, CreateCard = 15, DestroyCard = 16, CardTakeDamage = 17,
            CardChangeSubText = 18, SummonHeroCard = 19, ResetToHand = 20;
    }
}

/// <summary>
/// Signs in, joins the match named by the room code, sends this player's actions and hands the
/// opponent's to the scripts' receivers on the main thread.
/// </summary>
public class NakamaServer : MonoBehaviour
{
    public static NakamaServer Instance { get; private set; }

    [Header("Settings")]
    public string serverAddress = "http://127.0.0.1:7350";
    public string serverKey = "defaultkey";
    public string playerName;

    [SerializeField] private PlayerInfoUI playerInfoUI;

    [NonSerialized] public PlayerList playerList;
    [NonSerialized] public PlayerHeroCardData opponentHeroCardData;

    private SynchronizationContext mainThread;
    private ISession session;
    private ISocket socket;
    private IMatch match;
    private readonly List<IUserPresence> opponents = new List<IUserPresence>();
    private bool heroesSent;

    [Serializable]
    public class Discard
    {
        public List<string> discardCards;
    }

    [Serializable]
    public class CardChangeSubText
    {
        public string cardName;
        public int value;
    }

    [Serializable]
    private class PhaseData
    {
        public Phase phase;
        public bool complete;
    }

    [Serializable]
    private class TargetData
    {
        public CardData source, target;
    }

    private void Awake()
    {
        Instance = this;
        DontDestroyOnLoad(gameObject);
        // Socket events arrive off the main thread; they are posted back to it.
        mainThread = SynchronizationContext.Current;
    }

    private async void Start()
    {
        var client = new Client(new Uri(serverAddress), serverKey);
        // The device id comes from the name, so two players on one machine differ.
        var deviceId = Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(playerName)));
        session = await client.AuthenticateDeviceAsync(deviceId, playerName);
        socket = Socket.From(client);
        socket.ReceivedMatchState += state => mainThread.Post(_ => Receive(state), null);
        socket.ReceivedMatchPresence += presence => mainThread.Post(_ => AddOpponents(presence.Joins), null);
        await socket.ConnectAsync(session);
        playerInfoUI.Display(session);
    }

    /// <summary>
    /// The same code brings both players into one match.
    /// </summary>
    public async void JoinMatch(string code)
    {
        match = await socket.CreateMatchAsync(code);
        AddOpponents(match.Presences);
    }

    private async void AddOpponents(IEnumerable<IUserPresence> joins)
    {
        opponents.AddRange(joins.Where(p => p.UserId != session.UserId && opponents.All(o => o.UserId != p.UserId)));
        // Runs once, when the second player is present and this player's own join has returned (a
        // presence event can come first).
        if (match == null || opponents.Count != 1 || playerList != null) return;

        playerList = new PlayerList
        {
            players = new List<PlayerData>
            {
                new PlayerData { playerName = session.Username, playerId = session.UserId },
                new PlayerData { playerName = opponents[0].Username, playerId = opponents[0].UserId }
            }
        };
        await PlayerDeckManager.Instance.SendHeroDataToServer();
        heroesSent = true;
        LoadPlayWhenHeroesKnown();
    }

    private void LoadPlayWhenHeroesKnown()
    {
        if (heroesSent && opponentHeroCardData != null) SceneManager.LoadScene("Play");
    }

    #region Senders

    private Task Send(long opCode, object body = null)
    {
        return socket.SendMatchStateAsync(match.Id, opCode, body?.ToJson() ?? "");
    }

    public Task ServerRPC_ShowResult() => Send(OpCodes.ShowResult);
    public Task ServerRPC_PlaceCard(CardData cardData) => Send(OpCodes.PlaceCard, cardData);
    public Task ServerRPC_SetCombatState(bool attack) => Send(OpCodes.SetCombatState, attack);
    public Task ServerRPC_PassTurn(TurnData turnData) => Send(OpCodes.PassTurn, turnData);
    public Task ServerRPC_PassSelectedHeroCardData(CardData cardData) => Send(OpCodes.PassSelectedHeroCardData, cardData);
    public Task ServerRPC_ProgressToNextPhase() => Send(OpCodes.ProgressToNextPhase);
    public Task ServerRPC_GetDiceResult(int result) => Send(OpCodes.GetDiceResult, result);
    public Task ServerRPC_FlipCard(CardData cardData) => Send(OpCodes.FlipCard, cardData);
    public Task ServerRPC_SpawnChainEffect(CardData cardData) => Send(OpCodes.SpawnChainEffect, cardData);
    public Task ServerRPC_Discard(Discard discard) => Send(OpCodes.Discard, discard);
    public Task ServerRPC_SendHeroData(PlayerHeroCardData heroData) => Send(OpCodes.SendHeroData, heroData);
    public Task ServerRPC_CompletePhase(Phase phase, bool complete) => Send(OpCodes.CompletePhase, new PhaseData { phase = phase, complete = complete });
    public Task ServerRPC_ChooseTarget(CardData source, CardData target) => Send(OpCodes.ChooseTarget, new TargetData { source = source, target = target });
    public Task ServerRPC_HuntCard(CardData target) => Send(OpCodes.HuntCard, target);

    #endregion

    /// <summary>
    /// The sender's "Player" card is the "Enemy" object here, and the other way round.
    /// </summary>
    private static Card Mirror(CardData cardData)
    {
        var cardName = CardDataConverter.CardName(cardData);
        return GameObject.Find(cardData.isPlayer ? cardName.Replace("Player", "Enemy") : cardName.Replace("Enemy", "Player")).GetComponent<Card>();
    }

    // The Find-based mirrors all live on the player's CardManager.
    private static CardManager Players => GameManager.Instance.playerCardManager;

    private void Receive(IMatchState state)
    {
        var json = Encoding.UTF8.GetString(state.State);
        switch (state.OpCode)
        {
            case OpCodes.ShowResult:
                UIManager.Instance.ShowResult(true);
                break;
            case OpCodes.PlaceCard:
                Players.SendEvent_OpponentPlayCard(json.FromJson<CardData>());
                break;
            case OpCodes.SetCombatState:
                if (json.FromJson<bool>()) CombatManager.Instance.SetAttackState_Opponent();
                else CombatManager.Instance.SetDefenseState_Opponent();
                break;
            case OpCodes.PassTurn:
                TurnManager.Instance.GetTurn(json.FromJson<TurnData>());
                SwitchTurnButton.Instance.ChangeTurnIcon_Server();
                break;
            case OpCodes.PassSelectedHeroCardData:
                TurnManager.Instance.GetOpponentSelectedHeroCardData(json.FromJson<CardData>());
                break;
            case OpCodes.ProgressToNextPhase:
                TurnManager.Instance.ProgressToNextPhase();
                break;
            case OpCodes.GetDiceResult:
                GameManager.Instance.GetDiceResult_Opponent(json.FromJson<int>());
                break;
            case OpCodes.FlipCard:
                var card = Mirror(json.FromJson<CardData>());
                card.slot.cardVisual.CardSprite().FlipWhenPlayed(card);
                break;
            case OpCodes.SpawnChainEffect:
                ChainManager.Instance.SpawnChainEffect(Mirror(json.FromJson<CardData>()));
                break;
            case OpCodes.Discard:
                DiscardManager.Instance.DiscardFromServer(json.FromJson<Discard>());
                break;
            case OpCodes.SendHeroData:
                opponentHeroCardData = json.FromJson<PlayerHeroCardData>();
                LoadPlayWhenHeroesKnown();
                break;
            case OpCodes.CompletePhase:
                var phaseData = json.FromJson<PhaseData>();
                TurnManager.Instance.phaseTransitionController.OpponentCompletePhase(phaseData.phase, phaseData.complete);
                break;
            case OpCodes.ChooseTarget:
                var targetData = json.FromJson<TargetData>();
                ((ITarget)Mirror(targetData.source)).ClientRPC_ChooseTarget(Mirror(targetData.target));
                break;
            case OpCodes.HuntCard:
                Players.HuntCard(json.FromJson<CardData>());
                break;
            case OpCodes.CreateCard:
                GameManager.Instance.opponentCardManager.CreateCard(json.FromJson<CardData>());
                break;
            case OpCodes.DestroyCard:
                Players.DestroyCard(json.FromJson<CardData>());
                break;
            case OpCodes.CardTakeDamage:
                Players.CardTakeDamage(json.FromJson<CardData>());
                break;
            case OpCodes.CardChangeSubText:
                Players.CardChangeSubText(json.FromJson<CardChangeSubText>());
                break;
            case OpCodes.SummonHeroCard:
                Players.SummonHeroCard(json.FromJson<string>());
                break;
            case OpCodes.ResetToHand:
                Mirror(json.FromJson<CardData>()).slot.ResetToHand_FromServer();
                break;
        }
    }
}

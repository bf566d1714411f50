using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

/// <summary>
/// Sets up both sides' heroes, settles the first turn by dice and runs the Draw phase: five cards
/// each at the start, one each in later rounds, then on to Setup once both sides completed Draw.
/// </summary>
public class GameManager : MonoBehaviour
{
    public static GameManager Instance { get; private set; }

    public CardManager playerCardManager;
    public CardManager opponentCardManager;

    // The full hero pool and the deck (the same list for both sides) are filled by the start.
    public List<CardScriptableObjects> heroCardDataList;
    public List<CardScriptableObjects> heroCardDataFirst;
    public List<CardScriptableObjects> heroCardDataSecond;
    public List<CardScriptableObjects> cardDataListFirst;
    public List<CardScriptableObjects> cardDataListSecond;

    public bool isSpecialCase;

    private int opponentDice;
    private bool checkForComplete;

    private void Awake()
    {
        Instance = this;
    }

    private async void Start()
    {
        // Filled before CardManager.Start's 2 s delay ends, when it reads them.
        heroCardDataFirst = PlayerDeckManager.Instance.cardScriptableObjectsList;
        foreach (var heroName in NakamaServer.Instance.opponentHeroCardData.heroCardDataList)
        {
            heroCardDataSecond.Add(heroCardDataList.Find(t => t.cardData.name == heroName));
        }
        TurnManager.Instance.OnPhaseChanged += HandleDrawPhase;

        // The first turn is rolled for once both sides' heroes are set up.
        while (playerCardManager.heroCards.Count < 5 || opponentCardManager.heroCards.Count < 5)
        {
            await Task.Delay(100);
        }
        CardHolderManager.Instance.FlipCoin();
        SettleFirstTurn();
    }

    public void GetDiceResult_Opponent(int dice)
    {
        opponentDice = dice;
        SettleFirstTurn();
    }

    /// <summary>
    /// Once both rolls are known the higher one holds the turn and the cards are dealt; a tie
    /// rolls again on both sides.
    /// </summary>
    private void SettleFirstTurn()
    {
        var dice = CardHolderManager.Instance.random;
        if (dice == 0 || opponentDice == 0) return;
        if (dice == opponentDice)
        {
            opponentDice = 0;
            CardHolderManager.Instance.FlipCoin();
            return;
        }

        var myTurn = dice > opponentDice;
        TurnManager.Instance.SetTurn(myTurn);
        SwitchTurnButton.Instance.InitTurnIcon(myTurn);
        playerCardManager.DrawAtFirstRound_Player();
        opponentCardManager.DrawAtFirstRound_Opponent();
        CompleteDrawPhase();
    }

    private void HandleDrawPhase(Phase phase)
    {
        if (phase != Phase.Draw) return;
        // The switch-turn button, disabled for the Effect phase, comes back with the new round.
        SwitchTurnButton.EnableClicking();
        playerCardManager.SpawnAndDraw_Player();
        opponentCardManager.SpawnAndDraw_Opponent();
        CompleteDrawPhase();
    }

    private void CompleteDrawPhase()
    {
        TurnManager.Instance.phaseTransitionController.CompletePhaseRequirements(Phase.Draw);
        checkForComplete = true;
    }

    private void Update()
    {
        if (!checkForComplete) return;

        // Moves to Setup locally once both sides completed Draw, as ChainManager does for Effect.
        if (TurnManager.Instance.phaseTransitionController.playerCompletePhase && TurnManager.Instance.phaseTransitionController.opponentCompletePhase)
        {
            checkForComplete = false;
            TurnManager.Instance.ProgressToNextPhase();
        }
    }
}

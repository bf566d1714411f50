using System;
using UnityEngine;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine.Events;

[Serializable]
public class TurnData
{
    public bool isMyTurn;

    public Cards.CardData opponentSelectedHeroData;
}

public class TurnManager : MonoBehaviour
{
    [HideInInspector] public PhaseTransitionController phaseTransitionController;
    
    [Header("Phase")]
    public Phase currentPhase;

    [Header("Turn Data (Opponent hero card,...)")]
    public TurnData turnData;

    [Space(20)]
    public Cards.CardData opponentSelectedHeroCardData;

    public bool askPlayerIfWantToUseAbilityOnce;

    public delegate void PassTurnAutomaticallyDelegate();
    
        
    //this list stores tasks for waiting for player to use ability on combat phase so 
    //that when game moves to next phase, we can call this to make sure all ability complete before moving to next phase
    public List<Task> WaitForUsingAbilityOnCombatPhase;
    
    //this list stores all cards with ability on combat calculation phase
    //invoke cards' ability once combat calculation phase is started (to defeat enemy, need X attack power)
    public List<Card> cardEffectsOnCombatCalculationList;
    
    public static TurnManager Instance { get; private set; }

    public event Action<Phase> OnPhaseChanged;
    public event EventHandler OnGetTurn;
    public event EventHandler OnPassTurn;
    public event PassTurnAutomaticallyDelegate OnPassTurnAutomatically;

    void Awake()
    {
        askPlayerIfWantToUseAbilityOnce = true;
        transform.SetParent(null);
        DontDestroyOnLoad(gameObject);
        
        Instance = this;
        phaseTransitionController = GetComponent<PhaseTransitionController>();
        turnData.isMyTurn = false;
    }

    public async void ProgressToNextPhase()
    {
        // Wraps to the first Phase after the last, e.g. with 8 phases index 7 becomes 0.
        currentPhase = (Phase)(((int)currentPhase + 1) % Enum.GetValues(typeof(Phase)).Length);
        // Requirements belong to the phase being left, so they are cleared before listeners hear
        // of the new one.
        phaseTransitionController.ResetRequirement();
        
        OnPhaseChanged?.Invoke(currentPhase);

        NotificationText.Instance.ShowNormal(new Notification{description = currentPhase + " phase"});
        
        switch (currentPhase)
        {
            case Phase.Draw:
                askPlayerIfWantToUseAbilityOnce = true;
                opponentSelectedHeroCardData = null;
                // currentRound-1 indexes the previous round; round 0 is excluded to avoid index
                // -1. The winner of the previous round gives up the turn in Draw.
                if (RoundManager.Instance.currentRound != 0 && RoundManager.Instance.roundData[RoundManager.Instance.currentRound-1].playerRound.win) PassTurnAutomatically();
                break;

            case Phase.CombatCalculation:
                
                //invoke cards' ability to get bonus attack power (cards or potions,...)
                foreach(Card card in cardEffectsOnCombatCalculationList)
                {
                    await card.UseAbilityOnCombatPhase();
                }
                break;
            
            case Phase.Setup:
                // Only the player holding the turn restarts its timer when Setup begins.
                if (IsMyTurn())
                {
                    GetTurn(turnData);
                }
                break;
            
            
        }
    }

    public void SetTurn(bool turn)
    {
        turnData.isMyTurn = turn;
    }

    public void PassTurnAutomatically()
    {
        OnPassTurnAutomatically?.Invoke();
    }

    public async void PassTurn()
    {
        // Passing is ignored unless this player holds the turn, so a double call sends only one
        // RPC.
        if (!turnData.isMyTurn) return;
        
        turnData.isMyTurn = false;

        TurnData passData = new()
        {
            isMyTurn = true
        };

        // The local turn is already dropped here, so without a server neither side holds it and
        // OnPassTurn is not raised.
        if (NakamaServer.Instance == null) return;
        
        await NakamaServer.Instance.ServerRPC_PassTurn(passData);
        
        OnPassTurn?.Invoke(this, EventArgs.Empty);
    }

    //get turn and data from opponent 
    public void GetTurn(TurnData data)
    {
        // The timer starts before the turn data is replaced, so the turn indicator updates on the
        // next frame.
        Timer.Instance.StartTimer();
        // The incoming data replaces the whole TurnData, including isMyTurn.
        turnData = data;

        HandleDataBasedOnPhase(currentPhase);
    }

    //pass selected hero card to opponent
    public async void PassOpponentSelectedHeroCardData(Cards.CardData cardData)
    {
        await NakamaServer.Instance.ServerRPC_PassSelectedHeroCardData(cardData);
    }
    
    //get selected hero card from opponent
    public void GetOpponentSelectedHeroCardData(Cards.CardData cardData)
    {
        Debug.Log("Get opponent selected hero card data: " + cardData.name);
        opponentSelectedHeroCardData = cardData;
    }

    private async void HandleDataBasedOnPhase(Phase phase)
    {
        OnGetTurn?.Invoke(this, EventArgs.Empty);
        
        switch (phase)
        {
            case Phase.PreCombat:
                
                askPlayerIfWantToUseAbilityOnce = true;
                
                // The enemy hero is found by the name "HeroCard_Enemy_" plus the card name; until
                // the opponent's pick of this round arrives it stays unset.
                if (string.IsNullOrEmpty(opponentSelectedHeroCardData?.name)) break;
                HeroCard enemyCard = GameObject.Find("HeroCard_Enemy_" + opponentSelectedHeroCardData.name).GetComponent<HeroCard>();
                CombatManager.Instance.SetOpponentHeroCard(enemyCard);
                enemyCard.slot.GetSelected(false);
                break;

            case Phase.Battle:
                // The spell-phase prompt runs once per cycle; the flag is set again in Draw and
                // PreCombat.
                if (askPlayerIfWantToUseAbilityOnce)
                {
                    CombatManager.Instance.GetPlayerHeroCard().HandleEventsInSpellPhase();
                    askPlayerIfWantToUseAbilityOnce = false;
                }
                
                break;
            
            case Phase.Effect:
                
                //wait until ability of CombatManager.Instance.GetPlayerHeroCard() is completed
                await Task.Delay(1000);
                
                break;
            
            case Phase.Draw:
                
                break;
        }
    }

    public void GetOnCombatCalculationPhaseEffects(Card card)
    {
        cardEffectsOnCombatCalculationList.Add(card);
    }
    
    public void RemoveOnCombatCalculationPhaseEffects(Card card)
    {
        cardEffectsOnCombatCalculationList.Remove(card);
    }

    public bool IsMyTurn()
    {
        return turnData.isMyTurn;
    }

    /// <summary>
    /// isSpecialCase allows any card in any phase; otherwise number cards go in NumberCard, Burst spells
    /// in Battle, and Setup, Continuous and Counter spells in Setup.
    /// </summary>
    public bool IsRightPhaseToPlayThisCard(Cards.CardData cardData)
    {
        if (GameManager.Instance.isSpecialCase) return true;
        
        if (cardData.cardType == Cards.TypeOfCard.Num && currentPhase == Phase.NumberCard)
        {
            return true;
        }
        else if(cardData.cardType == Cards.TypeOfCard.Spell)
        {
            if (cardData.spellType == Cards.SpellType.Burst)
            {
                if (currentPhase == Phase.Battle) return true;
            }
            else if (cardData.spellType == Cards.SpellType.Setup || cardData.spellType == Cards.SpellType.Continuous || cardData.spellType == Cards.SpellType.Counter)
            {
                if (currentPhase == Phase.Setup) return true;
            }
        }

        return false;
    }
}

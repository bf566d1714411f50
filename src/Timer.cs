/*
 * Counts down this player's turn and forces it to end at zero. Every frame the fill is tinted by
 * whose turn it is. Only on this player's turn, outside the Effect, CombatCalculation and Draw
 * phases, frame time is subtracted and the fill is drained by a DOTween tween with id "timer".
 * StartTimer arms that tween and StopTimer completes it and restores full fill and time. On expiry
 * the phase is marked complete, and then, by phase, a hero is auto-picked, the turn passes or the
 * phase advances through NakamaServer.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Timer : MonoBehaviour
{
    /// <summary>
    /// Seconds left in this turn; reset to maxCountdown whenever the timer stops or expires.
    /// </summary>
    [SerializeField] private float countdown = 25f;
    [SerializeField] private float maxCountdown = 25f;
    [SerializeField] private Image fill;
    
    [SerializeField] private Color32 opponentTurnColor;
    [SerializeField] private Color32 playerTurnColor;

    public static Timer Instance { get; private set; }
    public bool canChangeFill;
    
    void Awake()
    {
        Instance = this;
    }
    
    void Update()
    {
        ChangeColor();

        if (TurnManager.Instance.IsMyTurn() && !TurnManager.Instance.currentPhase.Equals(Phase.Effect) && !TurnManager.Instance.currentPhase.Equals(Phase.CombatCalculation) && !TurnManager.Instance.currentPhase.Equals(Phase.Draw))
        {
            countdown -= Time.deltaTime;
            ChangeFill();

            if (countdown <= 0)
            {
                SwitchTurnIfTimerEnds();
            }
        }
    }

    private void ChangeColor()
    {
        if(TurnManager.Instance.IsMyTurn())
            fill.DOColor(playerTurnColor, 0.25f);
        else
            fill.DOColor(opponentTurnColor, 0.25f);
    }
    
    public void StartTimer()
    {
        canChangeFill = true;
    }
    
    public void StopTimer()
    {
        // Completing the tween fires its OnComplete, which sets canChangeFill to true, so the flag
        // is cleared only afterwards.
        DOTween.Complete("timer");
        
        canChangeFill = false;
        fill.fillAmount = 1f;
        countdown = maxCountdown;
    }

    public async void SwitchTurnIfTimerEnds()
    {
        DOTween.Complete("timer");
        canChangeFill = false;
        // This reset runs before the first await, so Update on the next frames sees a full
        // countdown and does not call this method again while it is still running.
        countdown = maxCountdown;
        fill.fillAmount = 1f;
        
        // Clears the turn UI: hides the skill popup, ends the chosen hero's targeting animation if
        // there is one, swaps the turn icon and moves the camera.
        SkillPopupCanvas.Instance.Hide();
        
        if (CombatManager.Instance.GetPlayerHeroCard() != null)
        {
            CombatManager.Instance.GetPlayerHeroCard().AnimateCardWhenStopChoosingTarget();
        }
        
        SwitchTurnButton.Instance.ChangeTurnIcon();
        SwitchTurnButton.Instance.MoveCamera();
        
        //complete current phase
        TurnManager.Instance.phaseTransitionController.CompletePhaseRequirements(TurnManager.Instance.currentPhase, "");
        await Task.Delay(100);
        
        StopTimer();
        Debug.Log("Timer stopped");

        // In PreCombat the turn passes whatever the pick did, and the phase also advances, locally
        // and on the server, when the opponent has already completed it.
        if (TurnManager.Instance.currentPhase.Equals(Phase.PreCombat))
        {
            Debug.Log("do action based on phase");
            //randomly select 1 random card during precombat phase
            await DoActionBaseOnPhase();
            TurnManager.Instance.PassTurn();

            if(TurnManager.Instance.phaseTransitionController.opponentCompletePhase)
            {
                TurnManager.Instance.ProgressToNextPhase();
                await NakamaServer.Instance.ServerRPC_ProgressToNextPhase();
            }
            
            return;
        }
        else if(!TurnManager.Instance.phaseTransitionController.ArePhaseRequirementsCompleted())
        {
            //pass turn to other player
            Debug.Log("pass turn");
            // Phase requirements are not all complete, so only the turn passes.
            TurnManager.Instance.PassTurn();
        }
        else
        {
            TurnManager.Instance.ProgressToNextPhase();
            await NakamaServer.Instance.ServerRPC_ProgressToNextPhase();
            TurnManager.Instance.PassTurn();
        }
    }

    /// <summary>
    /// Auto-pick for PreCombat: the candidates are heroes that are neither dead nor carrying a
    /// debuff named "Stunned". Every hero stays unselectable during the pick and for 750 ms after
    /// it.
    /// </summary>
    private async Task DoActionBaseOnPhase()
    {
        if (TurnManager.Instance.currentPhase.Equals(Phase.PreCombat))
        {
            Debug.Log("DISABLE SELECTING HERO CARDS");
            
            List<HeroCard> aliveHeroCards = new();
            
            foreach (var card in CardHolderManager.Instance.playerCardManager.heroCards)
            {
                //check alive heroes
                if (!card.isDead)
                {
                    //check unstunned heroes
                    if (card.debuffs.Find(t => t.conditionName == "Stunned") == null)
                    {
                        aliveHeroCards.Add(card);
                    }
                }
                
                card.canSelect = false;
            }
            
            //randomly select a hero card, if any can fight; the turn passes either way
            if (aliveHeroCards.Count > 0)
            {
                // The upper bound is exclusive for ints: with 3 candidates the index is 0, 1 or 2.
                int index = Random.Range(0, aliveHeroCards.Count);
                HeroCard randomHeroCard = aliveHeroCards[index];

                CombatManager.Instance.SetPlayerHeroCard(randomHeroCard);
                randomHeroCard.slot.GetSelected(true);

                //passs card data to opponent
                TurnManager.Instance.PassOpponentSelectedHeroCardData(randomHeroCard.cardData);
            }
            
            await Task.Delay(750);
            
            Debug.Log("ENABLE SELECTING HERO CARDS");
            
            foreach (var card in CardHolderManager.Instance.playerCardManager.heroCards)
            {
                card.canSelect = true;
            }
        }
    }

    /// <summary>
    /// Called every frame of a counting turn. At most one 15 s drain tween runs at a time, and its
    /// completion re-arms the flag for the next one.
    /// </summary>
    public void ChangeFill()
    {
        if (canChangeFill)
        {
            fill.DOFillAmount(0f, 15f).SetId("timer").SetEase(Ease.Unset).OnComplete(() =>
            {
                canChangeFill = true;
            });

            canChangeFill = false;
        }
    }
}

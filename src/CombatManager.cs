/*
 * Runs the combat step of each round. When the turn enters CombatCalculation, it plays the hero
 * attack sequence, applies damage, records the round and asks the server to advance the phase. On
 * each Setup phase it returns both sides to Defense. The two selected heroes and both PowerNumbers
 * are used directly by the sequence, so they must be set before combat. combatResult carries the
 * winner of the damage step into AddRoundData, which reads it once the coroutine's time has
 * passed.
 */
using System.Collections;
using System.Threading.Tasks;
using UnityEngine;

public class CombatManager : MonoBehaviour
{
    public static CombatManager Instance { get; private set; }

    /// <summary>
    /// Set through SetOpponentHeroCard and SetPlayerHeroCard; each slot is cleared when the same
    /// hero is chosen again.
    /// </summary>
    [SerializeField] private HeroCard opponentSelectedHeroCard;
    [SerializeField] private HeroCard playerSelectedHeroCard;

    [Space]
    public HeroCard additionalOpponentSelectedHeroCard;
    public HeroCard additionalPlayerSelectedHeroCard;

    [Header("Attack Powers")]
    public PowerNumber opponentPower;
    public PowerNumber playerPower;

    [Header("Combat States")]
    public State playerState;
    public State opponentState;

    [Space]
    public bool isProtected;

    /// <summary>
    /// True when the player won the last decided round, false when the opponent won; a draw or a
    /// protected round leaves the previous value.
    /// </summary>
    bool combatResult;

    private void Awake()
    {
        Instance = this;
        // Detaching makes this a root object, so the DontDestroyOnLoad call in Start can keep it
        // across scene loads.
        transform.SetParent(null);
    }

    private void Start()
    {
        DontDestroyOnLoad(gameObject);

        TurnManager.Instance.OnPhaseChanged += Combat;
        TurnManager.Instance.OnPhaseChanged += SetCombatState;
    }

    private async void Combat(Phase phase)
    {
        if (phase != Phase.CombatCalculation) return;

        await Combat_Task();
    }

    private void SetCombatState(Phase phase)
    {
        // Each Setup phase starts both sides in Defense.
        if (phase != Phase.Setup) return;

        SetDefenseState_Player();
        SetDefenseState_Opponent();
    }

    private async Task Combat_Task()
    {
        Debug.Log("Begin of combat calculation phase");

        // The coroutine's waits add up to 4.75 s (1.5 + 1.35 + 0.9 + 1), so this delay lets the
        // attack sequence finish before the round is recorded and the server is asked to advance.
        StartCoroutine(CombatIE());

        await Task.Delay(4750);
        AddRoundData();

        await NakamaServer.Instance.ServerRPC_ProgressToNextPhase();
    }

    public void AddRoundData()
    {
        var playerAttacks = playerState == State.Attack;
        var opponentAttacks = opponentState == State.Attack;

        // currentRound is incremented before use, so a counter at 0 records this as round 1.
        RoundData roundData = new RoundData()
        {
            round = ++RoundManager.Instance.currentRound,
            playerRound = new PlayerRound(combatResult, playerAttacks, playerPower.Power()),
            opponentRound = new OpponentRound(combatResult, opponentAttacks, opponentPower.Power())
        };

        RoundManager.Instance.AddRoundData(roundData);
    }

    IEnumerator CombatIE()
    {
        yield return new WaitForSeconds(1.5f);
        HeroCardsAttackEachOther();
        yield return new WaitForSeconds(1.35f);
        CalculateCombat();
        // The shake lands on the same frame as the damage calculation.
        Camera.main.GetComponent<CameraMovement>().ShakeScreen(0.15f, 0.25f);
        yield return new WaitForSeconds(0.9f);
        ResetHeroCardsAfterAttacking();
        yield return new WaitForSeconds(1f);

        TurnManager.Instance.phaseTransitionController.ResetRequirement();
    }

    private void HeroCardsAttackEachOther()
    {
        opponentSelectedHeroCard.Attack();
        playerSelectedHeroCard.Attack();
    }

    private void ResetHeroCardsAfterAttacking()
    {
        opponentSelectedHeroCard.Reset();
        playerSelectedHeroCard.Reset();

        if (additionalPlayerSelectedHeroCard != null)
            additionalPlayerSelectedHeroCard.Reset();

        if (additionalOpponentSelectedHeroCard != null)
            additionalOpponentSelectedHeroCard.Reset();
    }

    private bool IsProtected()
    {
        // If either side's health is protected, the whole damage step is skipped for this round
        // and combatResult stays unchanged.
        if (HealthManager.Instance.playerHealth.isProtected || HealthManager.Instance.opponentHealth.isProtected)
        {
            Debug.Log("is protected");
            return true;
        }

        Debug.Log("no one is protected");
        return false;
    }

    private bool AllHeroCardsAreAlive()
    {
        // If both heroes are dead, no damage is dealt and combatResult is kept. If only one is
        // dead, its side loses, and true is returned only when both are alive.
        if (playerSelectedHeroCard.isDead && opponentSelectedHeroCard.isDead)
            return false;

        if (playerSelectedHeroCard.isDead)
        {
            Debug.Log("Opponent win this round");
            combatResult = false;
            // Here the loser takes the winner's full power, not the difference: an opponent power
            // of 7 changes the player's health by -7.
            HealthManager.Instance.SetPlayersHealth(-opponentPower.Power());
            return false;
        }
        else if (opponentSelectedHeroCard.isDead)
        {
            Debug.Log("Player win this round");
            combatResult = true;
            HealthManager.Instance.SetOpponentHealth(-playerPower.Power());
            return false;
        }

        return true;
    }

    private async void CalculateCombat()
    {
        if (IsProtected()) return;

        var playerResult = playerPower.Power();
        var opponentResult = opponentPower.Power();

        // For example, player 5 against opponent 3 gives 2, so the opponent loses 2 health. Player
        // 3 against 5 gives -2, which is passed as is to the player's health.
        int result = playerResult - opponentResult;

        // A dead hero settles the round inside AllHeroCardsAreAlive, so the power difference is
        // used only when both heroes live.
        if (!AllHeroCardsAreAlive()) return;

        if (result == 0)
        {
            Debug.Log("Draw");
            return;
        }
        else if (result > 0)
        {
            combatResult = true;

            HealthManager.Instance.SetOpponentHealth(-result);
            // CalculateCombat is async void, so the coroutine continues its timed waits without
            // awaiting this damage.
            await opponentSelectedHeroCard.TakeDamage(-1);
        }
        else
        {
            combatResult = false;

            HealthManager.Instance.SetPlayersHealth(result);
            await playerSelectedHeroCard.TakeDamage(-1);
        }
    }

    public void SetOpponentHeroCard(HeroCard heroCard)
    {
        // Choosing the already selected hero again clears the selection. Choosing another hero
        // deselects the previous one's slot first.
        if (opponentSelectedHeroCard != null && heroCard == opponentSelectedHeroCard)
        {
            opponentSelectedHeroCard = null;
            return;
        }

        if (opponentSelectedHeroCard != null)
        {
            opponentSelectedHeroCard.slot.GetDeselected();
        }

        opponentSelectedHeroCard = heroCard;
    }

    public void SetPlayerHeroCard(Card heroCard)
    {
        if (playerSelectedHeroCard != null && heroCard == playerSelectedHeroCard)
        {
            playerSelectedHeroCard = null;
            return;
        }

        if (playerSelectedHeroCard != null)
        {
            playerSelectedHeroCard.slot.GetDeselected();
        }

        // The cast throws InvalidCastException if the card is not a HeroCard.
        playerSelectedHeroCard = (HeroCard)heroCard;
    }

    public void SetAttackState_Opponent()
    {
        opponentPower.SetCombatState(State.Attack);
        opponentState = State.Attack;
    }

    public void SetDefenseState_Opponent()
    {
        opponentPower.SetCombatState(State.Defense);
        opponentState = State.Defense;
    }

    public void SetAttackState_Player()
    {
        playerPower.SetCombatState(State.Attack);
        playerState = State.Attack;
    }

    public void SetDefenseState_Player()
    {
        playerPower.SetCombatState(State.Defense);
        playerState = State.Defense;
    }

    /// <summary>
    /// Returns the player's state; GetOpponentState returns the opponent's.
    /// </summary>
    public State GetState()
    {
        return playerState;
    }

    public State GetOpponentState()
    {
        return opponentState;
    }

    public HeroCard GetPlayerHeroCard()
    {
        return playerSelectedHeroCard;
    }

    public HeroCard GetOpponentHeroCard()
    {
        return opponentSelectedHeroCard;
    }

    public enum State
    {
        Attack,
        Defense
    }
}

/// <summary>
/// Serializable pair holding one changed power value for each side.
/// </summary>
[System.Serializable]
public class ChangedPowerValue
{
    public int changedPlayerPowerValue;
    public int changedOpponentPowerValue;
}

using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tracks which side has completed the current phase's requirements. Completions are kept by
/// phase, so one from the opponent that arrives before this client entered that phase still
/// counts once it does.
/// </summary>
public class PhaseTransitionController : MonoBehaviour
{
    private readonly HashSet<Phase> playerCompleted = new HashSet<Phase>();
    private readonly HashSet<Phase> opponentCompleted = new HashSet<Phase>();
    private TurnManager turnManager;

    public bool playerCompletePhase => playerCompleted.Contains(turnManager.currentPhase);
    public bool opponentCompletePhase => opponentCompleted.Contains(turnManager.currentPhase);

    private void Awake()
    {
        turnManager = GetComponent<TurnManager>();
    }

    public async void CompletePhaseRequirements(Phase phase, string description = "")
    {
        playerCompleted.Add(phase);
        await NakamaServer.Instance.ServerRPC_CompletePhase(phase, true);
    }

    public async void UndoCompletePhaseRequirements()
    {
        var phase = turnManager.currentPhase;
        playerCompleted.Remove(phase);
        await NakamaServer.Instance.ServerRPC_CompletePhase(phase, false);
    }

    /// <summary>
    /// Clears both flags of the phase being left (the one before the current phase), so an early
    /// completion of the current phase stays.
    /// </summary>
    public void ResetRequirement()
    {
        var count = Enum.GetValues(typeof(Phase)).Length;
        var left = (Phase)(((int)turnManager.currentPhase + count - 1) % count);
        playerCompleted.Remove(left);
        opponentCompleted.Remove(left);
    }

    public bool ArePhaseRequirementsCompleted()
    {
        return playerCompletePhase && opponentCompletePhase;
    }

    public void OpponentCompletePhase(Phase phase, bool complete)
    {
        if (complete) opponentCompleted.Add(phase);
        else opponentCompleted.Remove(phase);
    }
}

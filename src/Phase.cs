/// <summary>
/// Phases of a round in order; Draw is the round boundary and the starting phase.
/// </summary>
public enum Phase
{
    Draw,
    Setup,
    PreCombat,
    NumberCard,
    Battle,
    Effect,
    CombatCalculation
}

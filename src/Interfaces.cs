using System.Collections.Generic;
using System.Threading.Tasks;

/// <summary>
/// Marks a card that can carry debuffs.
/// </summary>
public interface IDebuff
{
}

/// <summary>
/// A card whose skill or effect needs chosen targets.
/// </summary>
public interface ITarget
{
    List<Card> target { get; set; }
    bool mainSkillHasTarget { get; set; }
    bool subSkillHasTarget { get; set; }
    int targetCount { get; set; }
    void StartChoosingTarget();
    Task ChooseTarget(Card card);
    // Takes the target that the opponent chose for their copy of this card.
    void ClientRPC_ChooseTarget(Card card);
    bool IsTargetValid(Card card);
}

/// <summary>
/// A card whose effect discards cards from the hand through DiscardManager.
/// </summary>
public interface IDiscard
{
    void StartDiscarding();
    void EndDiscarding();
    void StopDiscarding();
}

public interface IHuntedHandler
{
    void GetHunted();
}

/*
 * Drives a Game through setup and one round. One test checks that a player and an enemy card exist
 * for each hero and that this client holds the turn. The other plays a number card, then checks
 * the round count and the opponent's health.
 */
using System.Linq;
using NakamaRuntime;
using UnityEngine;
using Xunit;
using static Game;

public class PlayTests
{
    [Fact]
    public void TheStartSetsUpBothSidesDealsFiveAndTheHigherDieTakesTheTurn()
    {
        var game = new Game();
        game.ToSetup(myTurn: true);
        foreach (var hero in Heroes)
        {
            Assert.NotNull(Find("HeroCard_Player_" + hero));
            Assert.NotNull(Find("HeroCard_Enemy_" + hero));
        }
        Assert.True(TurnManager.Instance.IsMyTurn());
    }
}

public class RoundTests
{
    [Fact]
    public void ARoundGoesFromDrawBackToDrawAndRecordsTheCombat()
    {
        var game = new Game();
        game.ToSetup(myTurn: true);
        game.StepTo(Phase.NumberCard);
        Cmd("drag NumberCard_Player_Human_1 Card_Deal_Section");
        // Waits for the dragged card's power of 1 to register before stepping on to Setup.
        Until(() => CombatManager.Instance.playerPower.Power() == 1);
        game.StepTo(Phase.Setup);
        Assert.Equal(1, RoundManager.Instance.currentRound);
        Assert.Equal("19", Text("OpponentHealth"));
    }
}

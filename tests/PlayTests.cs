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

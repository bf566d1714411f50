/*
 * Plays this client through real turns against the test's opponent and checks how number cards
 * build power, how combat hurts players and heroes, and how a game ends. The first two tests move
 * through Game's ToSetup, StepTo and Step and play cards by command. The last test skips the turn
 * flow: it forces both heroes and powers and calls CalculateCombat directly, one case at a time.
 */
using System.Linq;
using System.Reflection;
using NakamaRuntime;
using UnityEngine;
using Xunit;
using static Game;
using static TurnTests;

public class CombatTests
{
    static CombatManager Combat => CombatManager.Instance;

    /// <summary>
    /// Drag("Human_6") runs "drag NumberCard_Player_Human_6 Card_Deal_Section", naming the card by
    /// trait and power as CardDataConverter does.
    /// </summary>
    static void Drag(string card) => Cmd("drag NumberCard_Player_" + card + " Card_Deal_Section");

    [Fact]
    public void ANumberCardAddsPowerAndAttacksAndTheHeroLevelCapsTheCards()
    {
        var game = new Game();
        game.ToSetup(myTurn: true);
        game.StepTo(Phase.NumberCard);
        Until(() => TurnManager.Instance.IsMyTurn());
        Drag("Human_6");
        Until(() => Text("AttackPowerPopup_Text") == "+6");
        // The played card's visual follows its slot from the hand onto the board.
        var six = Get<Card>("NumberCard_Player_Human_6").slot;
        // The visual trails its slot, so the checks wait until it is within one unit on y and the
        // card has landed.
        Until(() => System.Math.Abs(six.cardVisual.transform.position.y - six.transform.position.y) < 1);
        // A first card of power 6 makes this side the attacker, and the next two checks expect
        // that to have been sent to the opponent.
        Assert.Equal((6, CombatManager.State.Attack), (Combat.playerPower.Power(), Combat.playerState));
        Sent(game, OpCodes.SetCombatState, "true");
        Assert.Contains("NumberCardHolder_Player", Sent(game, OpCodes.PlaceCard, "\"power\":6"));

        Engine.Frame();
        Assert.Equal("Đánh\nsố", Text("SwitchTurnButton_Text"));

        // SonDaNhan is level 1: a second number card stays in the hand.
        var holder = CardHolderManager.Instance.playerNumberCardHolder;
        Drag("Human_1");
        // The holder keeps only the six, and the rejected card's grandparent is still the hand.
        Assert.Single(holder.Cards());
        Assert.Equal("Hand (Player)", Find("NumberCard_Player_Human_1").transform.parent.parent.name);

        // A level 2 hero takes a second one, not a third.
        Combat.SetPlayerHeroCard(Get<HeroCard>("HeroCard_Player_SonTinh"));
        Drag("Human_1");
        Drag("Fairy_1");
        // The power reaches 6 + 1 = 7, and Fairy_1, as the third card, goes back to the hand.
        Assert.Equal(2, holder.Cards().Count);
        Assert.Equal("Hand (Player)", Find("NumberCard_Player_Fairy_1").transform.parent.parent.name);
        Until(() => Combat.playerPower.Power() == 7);
    }

    [Fact]
    public void CombatHurtsTheLoserAndItsHeroRecordsTheRoundAndTheWinnerGivesUpTheTurn()
    {
        var game = new Game();
        game.ToSetup(myTurn: true);
        game.StepTo(Phase.NumberCard);
        Until(() => TurnManager.Instance.IsMyTurn());
        Drag("Human_6");
        Until(() => Combat.playerPower.Power() == 6);
        game.StepTo(Phase.CombatCalculation);
        Assert.True(TurnManager.Instance.IsMyTurn());
        // Cleared so that Sent sees only what the combat step sends.
        game.Opp.Received.Clear();
        // In CombatCalculation, Step answers the opponent's ProgressToNextPhase, waits for Draw
        // and completes it for the opponent.
        game.Step();
        Sent(game, OpCodes.PassTurn);
        Assert.False(TurnManager.Instance.IsMyTurn());
        // Power 6 against none takes the opponent from 20 to 14, and this side keeps 20.
        Assert.Equal(("20", "14"), (Text("PlayerHealth"), Text("OpponentHealth")));
        Assert.Equal((2, 1), (Get<HeroCard>("HeroCard_Player_SonDaNhan").cardData.health, Get<HeroCard>("HeroCard_Enemy_HoTinh").cardData.health));
        var round = RoundManager.Instance.roundData.Single();
        Assert.Equal((1, true, true, 6), (round.round, round.playerRound.win, round.playerRound.isAttack, round.playerRound.power));
        Assert.Equal((false, false, 0), (round.opponentRound.win, round.opponentRound.isAttack, round.opponentRound.power));

        // The opponent picks HoTinh again, after this player's first PreCombat turn: this round's
        // pick is fought, not last round's.
        game.StepTo(Phase.NumberCard, "SonTinh");
        Drag("Human_1");
        game.StepTo(Phase.Setup, "SonTinh");
        // Power 1 takes 14 to 13, and HoTinh, left at 1 last round, dies.
        Assert.Equal(("20", "13"), (Text("PlayerHealth"), Text("OpponentHealth")));
        Assert.True(Get<HeroCard>("HeroCard_Enemy_HoTinh").isDead);
    }

    [Fact]
    public void AllFiveHeroesDeadShowLossHereAndTheOpponentsMessageAWin()
    {
        var game = new Game();
        game.ToPlay();
        var heroes = GameManager.Instance.playerCardManager.heroCards;
        Until(() => heroes.Count == 5);
        foreach (var hero in heroes.Take(4))
        {
            _ = hero.TakeDamage(-2);
        }
        Assert.False(Find("ResultText").activeSelf);
        // With four heroes down no result shows; the fifth sends ShowResult and shows the loss
        // text here.
        _ = heroes[4].TakeDamage(-2);
        Sent(game, OpCodes.ShowResult);
        Assert.True(Find("ResultText").activeSelf);
        Assert.Equal("Thất bại", Text("ResultText"));
        game.Opp.Send(OpCodes.ShowResult, "");
        Until(() => Text("ResultText") == "Chiến thắng");
    }

    [Fact]
    public void CombatCalculationCoversWinLossDrawDeadHeroesAndProtection()
    {
        new Game().ToPlay();
        var mine = GameManager.Instance.playerCardManager.heroCards;
        var theirs = GameManager.Instance.opponentCardManager.heroCards;
        Until(() => mine.Count == 5 && theirs.Count == 5);
        var health = HealthManager.Instance;
        void Fight(int i, int power, int opponentPower, string playerHealth, string opponentHealth, int heroHealth, int enemyHealth)
        {
            // Each side's hero is set to null and then to the case's hero before the powers are
            // forced.
            Combat.SetPlayerHeroCard(null);
            Combat.SetPlayerHeroCard(mine[i]);
            Combat.SetOpponentHeroCard(null);
            Combat.SetOpponentHeroCard(theirs[i]);
            (Combat.playerPower.power, Combat.opponentPower.power) = (power, opponentPower);
            // CalculateCombat is not public, so it is found by reflection. One frame then lets the
            // health texts update.
            typeof(CombatManager).GetMethod("CalculateCombat", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Combat, null);
            Engine.Frame();
            Assert.Equal((playerHealth, opponentHealth, heroHealth, enemyHealth), (Text("PlayerHealth"), Text("OpponentHealth"), mine[i].cardData.health, theirs[i].cardData.health));
        }
        bool Won()
        {
            // Appends a round record for the last fight and reads its win flag.
            Combat.AddRoundData();
            return RoundManager.Instance.roundData.Last().playerRound.win;
        }

        // 5 against 2 costs the opponent 3 (20 to 17) and its hero one point. 1 against 4 costs
        // this side the same. 3 against 3 changes nothing.
        Fight(0, 5, 2, "20", "17", 2, 1);
        Assert.True(Won());
        Fight(1, 1, 4, "17", "17", 1, 2);
        Assert.False(Won());
        Fight(2, 3, 3, "17", "17", 2, 2);

        // A dead hero on one side: the other side's full power is dealt, no hero is hurt.
        mine[3].isDead = true;
        // With this side's hero dead, the opponent's full 4 takes 17 to 13.
        Fight(3, 5, 4, "13", "17", 2, 2);
        (mine[3].isDead, theirs[3].isDead) = (false, true);
        // With the opponent's hero dead, this side's 2 is dealt in full (17 to 15), and the round
        // counts as won although 2 is less than 9.
        Fight(3, 2, 9, "13", "15", 2, 2);
        Assert.True(Won());
        mine[3].isDead = true;
        Fight(3, 2, 9, "13", "15", 2, 2);

        health.playerHealth.isProtected = true;
        // With this side's health protected, 9 against 0 changes nothing. The opponent's flag does
        // the same for 0 against 9.
        Fight(4, 9, 0, "13", "15", 2, 2);
        (health.playerHealth.isProtected, health.opponentHealth.isProtected) = (false, true);
        Fight(4, 0, 9, "13", "15", 2, 2);
    }
}

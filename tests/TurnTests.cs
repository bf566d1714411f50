using System;
using System.Linq;
using System.Reflection;
using Cards;
using NakamaRuntime;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game;

public class TurnTests
{
    static TurnManager Turns => TurnManager.Instance;
    static PhaseTransitionController Sync => TurnManager.Instance.phaseTransitionController;

    /// <summary>Waits for a message of that op code from this client whose body holds the text.</summary>
    internal static string Sent(Game game, long op, string part = "")
    {
        for (string json; ;)
        {
            if ((json = game.Opp.Next(op)).Contains(part)) return json;
        }
    }

    /// <summary>Lets the turn timer run out (its countdown is private) and waits for the turn to pass.</summary>
    internal static void TimeOut()
    {
        typeof(Timer).GetField("countdown", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Timer.Instance, 0.05f);
        Until(() => !Turns.IsMyTurn());
    }

    /// <summary>The switch-turn button's label and both turn states, as the next frame draws them.</summary>
    static void Labels(string button, string player, string opponent)
    {
        Engine.Frame();
        Assert.Equal((button, player, opponent), (Text("SwitchTurnButton_Text"), Text("PlayerTurnState"), Text("OpponentTurnState")));
    }

    [Fact]
    public void SwitchTurnButtonAndTimerPassTheTurnAndTheLabelsFollow()
    {
        var game = new Game();
        game.ToSetup(myTurn: true);
        Labels("Bỏ qua", "Còn lượt", "Còn lượt");
        Cmd("click SwitchTurnButton");
        Assert.Contains("true", Sent(game, OpCodes.CompletePhase, "Setup"));
        Sent(game, OpCodes.PassTurn);
        Assert.False(Turns.IsMyTurn());
        Labels("Bỏ qua", "Hết lượt", "Còn lượt");

        // Off turn a click sends nothing.
        game.Opp.Received.Clear();
        Cmd("click SwitchTurnButton");
        Engine.RunFor(0.5f);
        Assert.DoesNotContain(game.Opp.Received, m => m.op is OpCodes.PassTurn or OpCodes.CompletePhase);

        game.Opp.Complete(Phase.Setup);
        Until(() => Sync.opponentCompletePhase);
        Labels("Bỏ qua", "Hết lượt", "Hết lượt");
        game.Opp.Send(OpCodes.ProgressToNextPhase, "");
        game.Opp.Send(OpCodes.PassTurn, "{\"isMyTurn\":true}");
        Until(() => Turns.IsMyTurn() && Turns.currentPhase == Phase.PreCombat);
        Labels("Chưa\nchọn", "Còn lượt", "Còn lượt");

        // The timer running out in NumberCard completes the phase and passes the turn.
        game.Step();
        Until(() => Turns.IsMyTurn());
        Labels("Không\nđánh số", "Còn lượt", "Còn lượt");
        game.Opp.Received.Clear();
        TimeOut();
        Sent(game, OpCodes.CompletePhase, "NumberCard");
        Sent(game, OpCodes.PassTurn);
        Assert.Equal(Phase.NumberCard, Turns.currentPhase);
        Labels("Lượt\nđối thủ", "Hết lượt", "Còn lượt");
    }

    [Fact]
    public void PreCombatTapChoosesOrUndoesAHeroAndTheTimerPicksOne()
    {
        var game = new Game();
        game.ToSetup(myTurn: true);
        game.Step();
        Until(() => Turns.IsMyTurn());
        Cmd("click HeroCard_Player_ThuyTinh");
        Assert.Equal("HeroCard_Player_ThuyTinh", CombatManager.Instance.GetPlayerHeroCard()?.name);
        Sent(game, OpCodes.PassSelectedHeroCardData, "ThuyTinh");
        Assert.Contains("true", Sent(game, OpCodes.CompletePhase, "PreCombat"));
        Assert.True(Sync.playerCompletePhase);

        Cmd("click HeroCard_Player_ThuyTinh");
        Assert.Null(CombatManager.Instance.GetPlayerHeroCard());
        Sent(game, OpCodes.PassSelectedHeroCardData, "ThuyTinh");
        Assert.Contains("false", Sent(game, OpCodes.CompletePhase, "PreCombat"));
        Assert.False(Sync.playerCompletePhase);
        // With no hero chosen the switch-turn button keeps the turn.
        Cmd("click SwitchTurnButton");
        Engine.RunFor(0.3f);
        Assert.True(Turns.IsMyTurn());

        // With every living hero stunned the timer picks none and still passes the turn.
        var heroes = GameManager.Instance.playerCardManager.heroCards;
        heroes.ForEach(h => h.AddDebuff(new Debuff { conditionName = "Stunned" }));
        TimeOut();
        Assert.Null(CombatManager.Instance.GetPlayerHeroCard());
        heroes.ForEach(h => h.debuffs.Clear());
        game.Opp.Send(OpCodes.PassTurn, "{\"isMyTurn\":true}");
        Until(() => Turns.IsMyTurn());

        // Time out with the opponent done: a live hero is picked and sent, the turn and phase move on.
        game.Opp.Send(OpCodes.PassSelectedHeroCardData, new CardData { name = "HoTinh", isPlayer = true });
        game.Opp.Complete(Phase.PreCombat);
        Until(() => Sync.opponentCompletePhase);
        game.Opp.Received.Clear();
        TimeOut();
        var hero = CombatManager.Instance.GetPlayerHeroCard();
        Assert.True(hero.slot.GetCombatState() && !hero.isDead);
        Sent(game, OpCodes.PassSelectedHeroCardData, hero.cardData.name);
        Sent(game, OpCodes.PassTurn);
        Sent(game, OpCodes.ProgressToNextPhase);
        Assert.Equal(Phase.NumberCard, Turns.currentPhase);
    }

    [Fact]
    public void ATiedDieRollsAgainTheLowerLeavesTheTurnAndEarlyCompletionsCount()
    {
        var game = new Game();
        game.ToPlay();
        game.Opp.Send(OpCodes.GetDiceResult, int.Parse(game.Opp.Next(OpCodes.GetDiceResult)));
        int dice;
        while ((dice = int.Parse(game.Opp.Next(OpCodes.GetDiceResult))) == 6)
        {
            game.Opp.Send(OpCodes.GetDiceResult, 6);
        }
        // The opponent's Setup completion arrives while this client is still in Draw.
        game.Opp.Complete(Phase.Setup);
        game.Opp.Send(OpCodes.GetDiceResult, dice + 1);
        Until(() => Hand("Player") == 5 && !Get<Image>("PlayerTurnIcon").enabled);
        Assert.False(Turns.IsMyTurn());
        Assert.False(Sync.opponentCompletePhase);
        game.Opp.Complete(Phase.Draw);
        Until(() => Turns.currentPhase == Phase.Setup);
        Assert.True(Sync.opponentCompletePhase);
        game.Opp.Send(OpCodes.CompletePhase, "{\"phase\":\"Setup\",\"complete\":false}");
        Until(() => !Sync.opponentCompletePhase);
    }

    [Fact]
    public void CardsPlayOnlyInTheirPhaseAndThePhasesWrapToDraw()
    {
        new Game().ToPlay();
        var cards = new[] { new CardData { cardType = TypeOfCard.Num }, new CardData { cardType = TypeOfCard.Hero } }
            .Concat(Enum.GetValues<SpellType>().Select(s => new CardData { cardType = TypeOfCard.Spell, spellType = s })).ToList();
        string Allowed() => string.Join(" ", cards.Select(c => string.Concat(Enum.GetValues<Phase>().Where(p =>
        {
            Turns.currentPhase = p;
            return Turns.IsRightPhaseToPlayThisCard(c);
        }).Select(p => p.ToString()[0]))));
        // Num, Hero, then Burst, Setup, Counter, Continuous, Special (phases by initial letter).
        Assert.Equal("N  B S S S ", Allowed());
        GameManager.Instance.isSpecialCase = true;
        Assert.Equal(string.Join(" ", Enumerable.Repeat("DSPNBEC", 7)), Allowed());
        GameManager.Instance.isSpecialCase = false;

        Turns.currentPhase = Phase.CombatCalculation;
        Turns.ProgressToNextPhase();
        Assert.Equal(Phase.Draw, Turns.currentPhase);
    }
}

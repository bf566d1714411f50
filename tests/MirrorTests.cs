/*
 * Has the opponent send one of each card, turn and phase message and then checks this client's
 * board. Card data is written from the opponent's point of view, so its Player cards show here as
 * Enemy cards and its enemy's heroes show here as Player heroes. Messages arrive asynchronously,
 * so each test waits on the first visible effect before asserting the rest.
 */
using System.Collections.Generic;
using System.Linq;
using Cards;
using Nakama.TinyJson;
using NakamaRuntime;
using UnityEngine;
using Xunit;
using static Game;

/// <summary>Each message the opponent sends is mirrored on this client's copy of the board.</summary>
public class MirrorTests
{
    // The opponent's cards as its own client names them: its "Player" side.
    static CardData Num(Trait trait, int power) => new() { cardType = TypeOfCard.Num, name = "NumberCard", trait = new List<Trait> { trait }, power = power, isPlayer = true, parentName = "NumberCardHolder_Player" };
    static CardData Spell(string name) => new() { cardType = TypeOfCard.Spell, name = name, isPlayer = true };
    /// <summary>
    /// isPlayer stays false: from the opponent's view these are its enemy's heroes, which are this
    /// client's Player heroes, as the AuCo target check shows.
    /// </summary>
    static CardData Mine(string hero) => new() { cardType = TypeOfCard.Hero, name = hero };

    [Fact]
    public void TheOpponentsCardActionsShowHere()
    {
        var game = new Game();
        // The dice give the opponent the turn, as a real opponent would hold it while sending
        // these.
        game.ToSetup(myTurn: false);
        var opp = game.Opp;
        var six = Get<NumberCard>("NumberCard_Enemy_Human_6");
        var spell = Get<TrieuLucTinh>("SpellCard_Enemy_TrieuLucTinh");
        var holder = CardHolderManager.Instance.opponentCardHolder;
        opp.Send(OpCodes.PlaceCard, Num(Trait.Human, 6));
        opp.Send(OpCodes.FlipCard, Spell("TrieuLucTinh"));
        opp.Send(OpCodes.SpawnChainEffect, Spell("TrieuLucTinh"));
        opp.Send(OpCodes.ChooseTarget, "{\"source\":" + Spell("TrieuLucTinh").ToJson() + ",\"target\":" + Mine("AuCo").ToJson() + "}");
        // The opponent names its own Player card, which shows here as NumberCard_Enemy_Human_1
        // being dead.
        opp.Send(OpCodes.Discard, new NakamaServer.Discard { discardCards = new List<string> { "NumberCard_Player_Human_1" } });
        opp.Send(OpCodes.DestroyCard, Num(Trait.Fairy, 1));
        opp.Send(OpCodes.HuntCard, Mine("SonTinh"));
        opp.Send(OpCodes.CardTakeDamage, Mine("ThuyTinh"));
        opp.Send(OpCodes.CardChangeSubText, new NakamaServer.CardChangeSubText { cardName = "HeroCard_Player_ThuyTinh", value = 3 });
        // Sent as a JSON string that already uses this client's name for the card.
        opp.Send(OpCodes.SummonHeroCard, "\"HeroCard_Enemy_AuCo\"");
        opp.Send(OpCodes.CreateCard, Num(Trait.Dragon, 3));
        opp.Send(OpCodes.ShowResult, "");

        // Waits until both the power and the six's move into the opponent's holder have shown
        // before checking the rest.
        Until(() => CombatManager.Instance.opponentPower.Power() == 6 && six.slot.parent.parent == holder.transform);
        Assert.Contains(six, holder.Cards());
        Assert.True(spell.flipped);
        Assert.Equal(new Card[] { spell }, ChainManager.Instance.cardEffectsList);
        Assert.Equal(new Card[] { Get<HeroCard>("HeroCard_Player_AuCo") }, spell.target);
        Assert.True(Get<Card>("NumberCard_Enemy_Human_1").isDead);
        Assert.True(Get<Card>("NumberCard_Enemy_Fairy_1").isDead);
        Assert.Equal(1, Get<HeroCard>("HeroCard_Player_SonTinh").debuffs.Single(d => d.conditionName == "Hunted").stacks);
        var thuyTinh = Get<HeroCard>("HeroCard_Player_ThuyTinh");
        Assert.Equal(1, thuyTinh.cardData.health);
        // The sub-text value 3 appears as an active child of the hero's visual.
        Assert.Contains("SubText [active] \"3\"", Engine.Describe(thuyTinh.slot.cardVisual.gameObject));
        Assert.Same(Get<HeroCard>("HeroCard_Enemy_AuCo"), CombatManager.Instance.additionalOpponentSelectedHeroCard);
        var hand = Find("Hand (Opponent)").transform;
        Until(() => Find("NumberCard_Enemy_Dragon_3")?.GetComponent<Card>().slot.parent.parent == hand);
        Assert.True(Find("ResultText").activeSelf);
        Assert.Equal("Chiến thắng", Text("ResultText"));

        // The six goes back from the holder to the opponent's hand and is marked as in hand.
        opp.Send(OpCodes.ResetToHand, Num(Trait.Human, 6));
        Until(() => six.slot.parent.parent == hand);
        Assert.True(six.slot.cardVisual.inHand);
    }

    [Fact]
    public void TheOpponentsTurnAndPhaseMovesShowHere()
    {
        var game = new Game();
        game.ToSetup(myTurn: false);
        var opp = game.Opp;
        var phases = TurnManager.Instance.phaseTransitionController;
        opp.Complete(Phase.Setup);
        Until(() => phases.opponentCompletePhase);
        // A frame lets the opponent's turn-state text refresh.
        Engine.Frame();
        Assert.Equal("Hết lượt", Text("OpponentTurnState"));
        opp.Send(OpCodes.SetCombatState, true);
        Until(() => CombatManager.Instance.opponentState == CombatManager.State.Attack);
        opp.Send(OpCodes.SetCombatState, false);
        Until(() => CombatManager.Instance.opponentState == CombatManager.State.Defense);
        // isMyTurn true in the opponent's message gives the turn to this client.
        opp.Send(OpCodes.PassTurn, "{\"isMyTurn\":true}");
        Until(TurnManager.Instance.IsMyTurn);
        opp.Send(OpCodes.ProgressToNextPhase, "");
        Until(() => TurnManager.Instance.currentPhase == Phase.PreCombat);
        // Moving to PreCombat clears the opponent's completion flag.
        Assert.False(phases.opponentCompletePhase);
        // The opponent's picked hero is stored under its plain name.
        opp.Send(OpCodes.PassSelectedHeroCardData, new CardData { name = "AuCo", isPlayer = true });
        Until(() => TurnManager.Instance.opponentSelectedHeroCardData?.name == "AuCo");
    }
}

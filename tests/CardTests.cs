/*
 * End-to-end tests of the card game, run through the Game harness. Each CardTests case builds a
 * new Game, brings it to Setup on the local player's turn, and drives it with text commands (drag,
 * click, hold, hover). Until and the Engine frame calls let the frame loop run until a condition
 * holds, and the tests then check scene objects, manager singletons and the shown texts. game.Opp
 * plays the remote side: Send pushes its messages in, and Next reads what the program sent to it.
 * CardRuleTests call the rule checks on card holders directly, after rewriting the cards' data.
 */
using System.Collections.Generic;
using System.Linq;
using Cards;
using Nakama.TinyJson;
using NakamaRuntime;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game;

public class CardTests
{
    /// <summary>
    /// The notice shown when a set spell is clicked before its waiting round has passed. It is
    /// public so that CardRuleTests compares against the same text.
    /// </summary>
    public const string Wait = "Ngươi phải chờ thêm 1 vòng để sử dụng lá úp";

    /// <summary>
    /// Parses a payload the program sent to the opponent, so a test can read the card name in it.
    /// </summary>
    static CardData Data(string json) => json.FromJson<CardData>();

    /// <summary>
    /// Reads the singleton on every access, so it always gives the popup of the current Game's
    /// scene.
    /// </summary>
    static SkillPopupCanvas Popup => SkillPopupCanvas.Instance;

    /// <summary>
    /// Dragging the spell during Setup both sets it and hands over the turn. The card must then sit
    /// in the player's spell holder rather than be used.
    /// </summary>
    [Fact]
    public void ASetupSpellIsSetFaceDownAndUsedARoundLaterToDiscard()
    {
        var game = new Game();
        game.ToSetup(myTurn: true);
        var spell = Get<QuangTinh>("SpellCard_Player_QuangTinh");
        Cmd("drag SpellCard_Player_QuangTinh Card_Deal_Section");
        Until(() => !TurnManager.Instance.IsMyTurn());
        Assert.Contains(spell, CardHolderManager.Instance.playerSpellCardHolder.Cards());

        // Handed the turn back in the same round, the card must still wait.
        game.Opp.Send(OpCodes.PassTurn, "{\"isMyTurn\":true}");
        // The method group is passed as the condition, so IsMyTurn is asked again at each check.
        Until(TurnManager.Instance.IsMyTurn);
        Cmd("click SpellCard_Player_QuangTinh");
        Assert.Equal(Wait, Text("NotificationText_Text"));
        Assert.False(DiscardManager.Instance.isDiscarding);
        // Dragged again from the board, the set card is not played a second time.
        Cmd("drag SpellCard_Player_QuangTinh Card_Deal_Section");
        // Unlike the first drag, this one must not end the turn.
        Assert.True(TurnManager.Instance.IsMyTurn());

        // Nothing was chained this round: the Effect phase says so.
        game.StepTo(Phase.Effect);
        Until(() => Text("NotificationText_Text") == "Không có hiệu ứng nào để thực hiện");
        // A new Setup is a new round, so the wait is over and the click now starts the spell.
        game.StepTo(Phase.Setup);
        Cmd("click SpellCard_Player_QuangTinh");
        Assert.Same(spell, Popup.selectedCard);
        Assert.Equal(1, Get<CanvasGroup>("ConfirmButton").alpha);
        Assert.True(DiscardManager.Instance.isDiscarding);

        // Cleared so that Next sees only the messages caused by the click on the victim.
        game.Opp.Received.Clear();
        var victim = Get<Card>("NumberCard_Player_Human_1");
        Cmd("click NumberCard_Player_Human_1");
        // The spell is sent face up (FlipCard) before the Discard message that names only the
        // chosen card.
        Assert.Equal("QuangTinh", Data(game.Opp.Next(OpCodes.FlipCard)).name);
        Assert.Equal(new[] { "NumberCard_Player_Human_1" }, game.Opp.Next(OpCodes.Discard).FromJson<NakamaServer.Discard>().discardCards);
        // The victim counts as discarded only once it is dead and its slot sits two levels under
        // the player's graveyard.
        Until(() => victim.isDead && victim.slot.parent.parent == Find("Graveyard (Player)").transform);
        Assert.False(DiscardManager.Instance.isDiscarding);

        // Confirming chains the spell and passes the turn, and the chain then holds this spell
        // alone.
        Cmd("click ConfirmButton");
        Until(() => !TurnManager.Instance.IsMyTurn());
        Assert.Equal("QuangTinh", Data(game.Opp.Next(OpCodes.SpawnChainEffect)).name);
        Assert.Equal(new Card[] { spell }, ChainManager.Instance.cardEffectsList);

        // A later discard takes only the card chosen for it.
        spell.StartDiscarding();
        Cmd("click NumberCard_Player_Fairy_1");
        Assert.Equal(new[] { "NumberCard_Player_Fairy_1" }, game.Opp.Next(OpCodes.Discard).FromJson<NakamaServer.Discard>().discardCards);
    }

    /// <summary>
    /// TrieuLucTinh is played in Battle, needs a target, and is itself cancelled by the opponent's
    /// copy.
    /// </summary>
    [Fact]
    public void ABurstSpellTakesATargetAndTheChainResolvesNewestFirst()
    {
        var game = new Game();
        game.ToSetup(myTurn: true);
        // Human_6 is played in the NumberCard phase so that the hero's main skill is offered once
        // Battle begins.
        game.StepTo(Phase.NumberCard);
        Cmd("drag NumberCard_Player_Human_6 Card_Deal_Section");
        game.StepTo(Phase.Battle);
        // The hero's skill opens target choice when the turn comes; cancel ends it.
        Until(() => Popup.canChooseTarget);
        // Cancel closes the target choice and hides the reset button (alpha 0).
        Cmd("click ResetButton");
        Assert.False(Popup.canChooseTarget);
        Assert.Equal(0, Get<CanvasGroup>("ResetButton").alpha);

        var spell = Get<TrieuLucTinh>("SpellCard_Player_TrieuLucTinh");
        // Dragging this spell does not end the turn. It opens target choice at once, with the
        // spell selected.
        Cmd("drag SpellCard_Player_TrieuLucTinh Card_Deal_Section");
        Assert.True(Popup.canChooseTarget);
        Assert.Same(spell, Popup.selectedCard);
        game.Opp.Received.Clear();
        var auCo = Get<HeroCard>("HeroCard_Enemy_AuCo");
        // Picking the enemy hero closes the choice, records it as the spell's target and sends
        // both SpawnChainEffect and a ChooseTarget that names AuCo.
        Cmd("click HeroCard_Enemy_AuCo");
        Assert.False(Popup.canChooseTarget);
        Assert.Equal(new Card[] { auCo }, spell.target);
        Assert.Equal("TrieuLucTinh", Data(game.Opp.Next(OpCodes.SpawnChainEffect)).name);
        Assert.Contains("\"AuCo\"", game.Opp.Next(OpCodes.ChooseTarget));
        Assert.Equal(new Card[] { spell }, ChainManager.Instance.cardEffectsList);

        // The opponent's own copy chains next, aimed at this player's spell: resolved first, it
        // cancels that spell, whose effect is then not performed.
        EndTurn();
        var theirs = new CardData { cardType = TypeOfCard.Spell, name = "TrieuLucTinh", isPlayer = true, parentName = "SpellCardHolder_Player" };
        game.Opp.Send(OpCodes.PlaceCard, theirs);
        game.Opp.Send(OpCodes.SpawnChainEffect, theirs);
        // The target is written by hand as JSON with source and target keys. It names this
        // player's TrieuLucTinh, with isPlayer left unset.
        game.Opp.Send(OpCodes.ChooseTarget, "{\"source\":" + theirs.ToJson() + ",\"target\":" + new CardData { cardType = TypeOfCard.Spell, name = "TrieuLucTinh" }.ToJson() + "}");
        Until(() => ChainManager.Instance.cardEffectsList.Count == 2);
        game.Opp.Turn(Phase.Battle, true);
        // Waits for whichever dies first. AuCo surviving means this player's spell was the one
        // cancelled.
        Until(() => spell.isDead || auCo.isDead);
        Assert.False(auCo.isDead);
        game.Opp.Complete(Phase.Effect);
        // Waits until the chain section is empty in CombatCalculation, so AuCo is checked again
        // only after every effect has resolved.
        Until(() => TurnManager.Instance.currentPhase == Phase.CombatCalculation && Find("ChainEffect_Spawn_Section").transform.childCount == 0);
        Assert.False(auCo.isDead);
    }

    [Fact]
    public void HeroesUseTheirMainAndSubSkillsThroughThePopup()
    {
        var game = new Game();
        game.ToSetup(myTurn: true);
        game.StepTo(Phase.NumberCard);
        Cmd("drag NumberCard_Player_Human_6 Card_Deal_Section");
        game.StepTo(Phase.Battle);
        var hero = Get<SonDaNhan>("HeroCard_Player_SonDaNhan");
        // Once Battle starts, the popup opens by itself for the player's hero with its main skill.
        Until(() => Popup.canChooseTarget);
        Assert.Same(hero, Popup.selectedCard);
        Assert.StartsWith("Kĩ năng chính", Text("SkillPopup_Skill_Text"));
        // After one more frame, the confirm button still shows its text for "no valid target yet".
        Engine.Frame();
        Assert.Equal("Chưa\nhợp lệ", Text("ConfirmButton_Text"));
        var hoTinh = Get<HeroCard>("HeroCard_Enemy_HoTinh");
        Cmd("click HeroCard_Enemy_HoTinh");
        Assert.Equal(new Card[] { hoTinh }, hero.target);
        Cmd("click ConfirmButton");
        Until(() => !TurnManager.Instance.IsMyTurn());
        Assert.Equal(new Card[] { hero }, ChainManager.Instance.cardEffectsList);
        Assert.Equal("SonDaNhan", Data(game.Opp.Next(OpCodes.SpawnChainEffect)).name);
        // The hunt reaches the opponent only in its own Battle turn: HuntCard names HoTinh, which
        // now carries one Hunted stack.
        game.Opp.Turn(Phase.Battle, true);
        Assert.Equal("HoTinh", Data(game.Opp.Next(OpCodes.HuntCard)).name);
        Assert.Equal(1, hoTinh.debuffs.Single(d => d.conditionName == "Hunted").stacks);
        // The mark is paid when the hunted hero attacks: with the lost fight it dies.
        game.StepTo(Phase.Setup);
        Assert.True(hoTinh.isDead);

        // A level-2 hero with two power-1 cards uses its sub skill and keeps its power.
        game.StepTo(Phase.NumberCard, "SonTinh", "AuCo");
        // Two power-1 cards, one Human and one Fairy, make the level-2 hero offer its sub skill
        // instead of the main one.
        Cmd("drag NumberCard_Player_Human_1 Card_Deal_Section");
        Cmd("drag NumberCard_Player_Fairy_1 Card_Deal_Section");
        game.StepTo(Phase.Battle, "SonTinh", "AuCo");
        Until(() => Popup.selectedCard is SonTinh);
        Assert.StartsWith("Kĩ năng phụ", Text("SkillPopup_Skill_Text"));
        Cmd("click ConfirmButton");
        Until(() => !TurnManager.Instance.IsMyTurn());
        Assert.IsType<SonTinh>(ChainManager.Instance.cardEffectsList.Single());
        game.Opp.Turn(Phase.Battle, true);
        game.Opp.Complete(Phase.Effect);
        Until(() => TurnManager.Instance.currentPhase == Phase.CombatCalculation);
        // The sum of the two power-1 cards, 1 + 1 = 2, which the sub skill leaves unchanged.
        Assert.Equal(2, CombatManager.Instance.playerPower.Power());
    }

    /// <summary>
    /// A skill used in one round is offered again later, and cancelling it does not lock it.
    /// </summary>
    [Fact]
    public void ASkillUsedOrCancelledCanBeStartedAgain()
    {
        var game = new Game();
        game.ToSetup(myTurn: true);
        game.StepTo(Phase.NumberCard, "SonTinh");
        Cmd("drag NumberCard_Player_Human_1 Card_Deal_Section");
        Cmd("drag NumberCard_Player_Fairy_1 Card_Deal_Section");
        game.StepTo(Phase.Battle, "SonTinh");
        Until(() => Popup.selectedCard is SonTinh);
        Cmd("click ConfirmButton");
        Until(() => !TurnManager.Instance.IsMyTurn());
        game.Step("SonTinh");

        // Used last round, the skill comes back; cancelled, it can be started again.
        game.StepTo(Phase.NumberCard, "SonTinh");
        Cmd("drag NumberCard_Player_Human_6 Card_Deal_Section");
        game.StepTo(Phase.Battle, "SonTinh");
        // Human_6 has power 6, so this round's popup opens with the main skill.
        Until(() => Text("SkillPopup_Skill_Text").StartsWith("Kĩ năng chính"));
        // Cancelling hides the confirm button (alpha 0). Clicking the hero again brings it back
        // (alpha 1).
        Cmd("click ResetButton");
        Assert.Equal(0, Get<CanvasGroup>("ConfirmButton").alpha);
        Cmd("click HeroCard_Player_SonTinh");
        Assert.Equal(1, Get<CanvasGroup>("ConfirmButton").alpha);
    }

    [Fact]
    public void HoldingACardShowsItsDetailAndKeywordsPopUp()
    {
        var game = new Game();
        game.ToSetup(myTurn: true);
        // Holding for 0.7 seconds opens the detail panel with the hero's name, description, skills
        // and first trait symbol.
        Cmd("hold HeroCard_Player_SonTinh 0.7");
        Assert.Equal(1, Get<CanvasGroup>("CardDetail").alpha);
        Assert.Equal("Sơn Tinh", Text("CardDetail_Name"));
        Assert.StartsWith("Thần núi", Text("CardDetail_Description"));
        Assert.True(Get<Image>("CardDetail_FirstSymbol").enabled);
        Assert.StartsWith("Kĩ năng chính: Dời non", Text("CardDetail_MainSkill_Text"));
        Assert.StartsWith("Kĩ năng phụ: Giữ núi", Text("CardDetail_SubSkill_Text"));
        Assert.Equal(1, Get<CanvasGroup>("CardDetail_SubSkill").alpha);
        // Hovering a symbol shows the keyword popup for that symbol.
        Cmd("hover CardDetail_FirstSymbol 0 0");
        Assert.Equal("Nhân Tộc", Text("KeywordPopup_Text"));

        Cmd("hold SpellCard_Player_QuangTinh 0.7");
        Assert.Equal("Quăng Tinh", Text("CardDetail_Name"));
        Assert.Equal("Quăng: bỏ 1 lá bài khác trên tay.", Text("CardDetail_Description"));
        // A spell shows no first symbol and hides the sub-skill section (alpha 0).
        Assert.False(Get<Image>("CardDetail_FirstSymbol").enabled);
        Assert.Equal(0, Get<CanvasGroup>("CardDetail_SubSkill").alpha);
        Cmd("hover CardDetail_SecondSymbol 0 0");
        Assert.StartsWith("Bài phép úp", Text("KeywordPopup_Text"));
        // Cells of 18 x 36 from the text's top left (-250, 100): "Quăng" is the first word.
        Cmd("hover CardDetail_Description -240 80");
        Assert.Equal("Quăng: Bỏ lá trên tay", Text("KeywordPopup_Text"));
        Assert.Equal(1, Get<CanvasGroup>("KeywordPopup").alpha);
        Cmd("hover CardDetail_Description -110 80");
        Assert.Equal(0, Get<CanvasGroup>("KeywordPopup").alpha);
    }

    [Fact]
    public void TheHandSpreadsOutAndShrinksBack()
    {
        var game = new Game();
        game.ToSetup(myTurn: true);
        var hand = Get<Hand>("Hand (Player)");
        var rect = (RectTransform)hand.transform;
        Cmd("click Hand_Spread_Button");
        // The size and position are expected to have reached their spread values within 0.3
        // seconds of frames.
        Engine.RunFor(0.3f);
        Assert.True(hand.isSpreadOut);
        // Spread means 700 x 270 at y -50. After the reset it goes back to 500 x 270 at y -160.
        Assert.Equal((new Vector2(700, 270), new Vector2(0, -50)), (rect.sizeDelta, rect.anchoredPosition));
        Cmd("click Hand_Reset_Section");
        Engine.RunFor(0.3f);
        Assert.False(hand.isSpreadOut);
        Assert.Equal((new Vector2(500, 270), new Vector2(0, -160)), (rect.sizeDelta, rect.anchoredPosition));
    }
}

public class CardRuleTests
{
    [Fact]
    public void SkillChecksFollowTraitsPowerAndLevelAndAreLooserForTheOpponent()
    {
        // Only the scene is needed. No commands follow, and the checks are called on the holders
        // directly.
        new Game().ToSetup(myTurn: true);
        var combat = CombatManager.Instance;
        // Two of the player's number cards are reused throughout, with their trait and power
        // rewritten by Put.
        var cards = new[] { "Human_6", "Human_1" }.Select(n => Get<NumberCard>("NumberCard_Player_" + n)).ToArray();
        // Empties the holder's list, then adds cards[i] with each requested trait and power. Only
        // two pairs fit, as cards holds two.
        CardHolder Put(CardHolder holder, params (Trait trait, int power)[] put)
        {
            holder.Cards().Clear();
            for (var i = 0; i < put.Length; i++)
            {
                cards[i].cardData.trait = new List<Trait> { put[i].trait };
                cards[i].cardData.power = put[i].power;
                holder.AddCard(cards[i]);
            }
            return holder;
        }
        // The hero's traits are rewritten only when some are given. Otherwise the hero keeps
        // whatever it last had.
        HeroCard Hero(string name, Trait[] traits)
        {
            var hero = Get<HeroCard>(name);
            if (traits.Length > 0) hero.cardData.trait = traits.ToList();
            return hero;
        }
        var mine = CardHolderManager.Instance.playerNumberCardHolder;
        // Makes the hero the player's hero only when it changed. It then puts one card (power 6 by
        // default) and asks the main-skill check.
        bool Main(string hero, Trait card, int power = 6, params Trait[] traits)
        {
            var h = Hero("HeroCard_Player_" + hero, traits);
            if (combat.GetPlayerHeroCard() != h) combat.SetPlayerHeroCard(h);
            return Put(mine, (card, power)).HeroCardCanUseMainSkill();
        }
        // The first card always has power 1, and the second takes the given power (1 by default).
        bool Sub(string hero, Trait first, Trait second, int power = 1, params Trait[] traits)
        {
            var h = Hero("HeroCard_Player_" + hero, traits);
            if (combat.GetPlayerHeroCard() != h) combat.SetPlayerHeroCard(h);
            return Put(mine, (first, 1), (second, power)).HeroCardCanUseSubSkill();
        }

        // Main skill: one power-6 card of a trait the hero's traits allow; Fairy suits any but Demon.
        Assert.True(Main("SonDaNhan", Trait.Human) && Main("SonDaNhan", Trait.Fairy) && Main("ThuyTinh", Trait.Dragon)
            && Main("ThuyTinh", Trait.Fairy) && Main("AuCo", Trait.Fairy) && Main("HoTinh", Trait.Demon));
        // Each case fails on one point: power 5, or a card trait the hero does not allow.
        Assert.False(Main("SonDaNhan", Trait.Human, 5) || Main("SonDaNhan", Trait.Dragon) || Main("SonDaNhan", Trait.Demon)
            || Main("ThuyTinh", Trait.Human) || Main("HoTinh", Trait.Fairy) || Main("HoTinh", Trait.Human));
        // A hero that is also a Demon takes only Demon cards.
        Assert.False(Main("SonDaNhan", Trait.Human, 6, Trait.Human, Trait.Demon) || Main("SonDaNhan", Trait.Fairy));
        // SonDaNhan keeps the Human and Demon traits set just above, because Hero leaves the
        // traits alone when none are given. So Demon passes here.
        Assert.True(Main("SonDaNhan", Trait.Demon));
        // Two power-6 Demon cards fail, because the main skill takes a single card.
        Put(mine, (Trait.Demon, 6), (Trait.Demon, 6));
        Assert.False(mine.HeroCardCanUseMainSkill());

        // Sub skill: a hero above level 1 and two power-1 cards; a Fairy card passes a Demon hero.
        Assert.True(Sub("SonTinh", Trait.Human, Trait.Fairy) && Sub("ThuyTinh", Trait.Dragon, Trait.Fairy)
            && Sub("AuCo", Trait.Fairy, Trait.Demon, 1, Trait.Fairy, Trait.Demon));
        Assert.False(Sub("SonDaNhan", Trait.Demon, Trait.Demon) || Sub("HoTinh", Trait.Demon, Trait.Demon)
            || Sub("SonTinh", Trait.Human, Trait.Fairy, 2) || Sub("SonTinh", Trait.Dragon, Trait.Human));
        // A single power-1 card is not enough for the sub skill.
        Put(mine, (Trait.Human, 1));
        Assert.False(mine.HeroCardCanUseSubSkill());

        // The opponent's copy only asks that the card's trait be among its hero's, at any level.
        var theirs = CardHolderManager.Instance.opponentCardHolder;
        // The opponent's HoTinh is given both Human and Demon, so Human and Demon cards count for
        // it.
        combat.SetOpponentHeroCard(Hero("HeroCard_Enemy_HoTinh", new[] { Trait.Human, Trait.Demon }));
        Assert.True(Put(theirs, (Trait.Human, 6)).OpponentHeroCardCanUseMainSkill());
        Assert.True(Put(theirs, (Trait.Demon, 1), (Trait.Human, 1)).OpponentHeroCardCanUseSubSkill());
        Assert.False(Put(theirs, (Trait.Fairy, 6)).OpponentHeroCardCanUseMainSkill());
        Assert.False(Put(theirs, (Trait.Human, 5)).OpponentHeroCardCanUseMainSkill());
        // A second card of power 2 fails even for the looser opponent check.
        Assert.False(Put(theirs, (Trait.Demon, 1), (Trait.Human, 2)).OpponentHeroCardCanUseSubSkill());
    }

    /// <summary>
    /// Debuffs and buffs count down at each Draw, and a spell set this round still waits.
    /// </summary>
    [Fact]
    public void RoundsCountDownAtDrawAndHuntMarksArePaidWhenTheHeroAttacks()
    {
        var game = new Game();
        game.ToSetup(myTurn: true);
        // A round boundary: the program's own move from the last phase into Draw.
        void Draw()
        {
            // Setting the last phase first makes ProgressToNextPhase move into Draw. The opponent
            // then completes Draw, and the helper waits for Setup.
            TurnManager.Instance.currentPhase = Phase.CombatCalculation;
            TurnManager.Instance.ProgressToNextPhase();
            game.Opp.Complete(Phase.Draw);
            Until(() => TurnManager.Instance.currentPhase == Phase.Setup);
        }
        var sonTinh = Get<HeroCard>("HeroCard_Player_SonTinh");
        // The stun goes from 2 to 1 after the first Draw and is done after the second.
        var stun = new Debuff { conditionName = "Stun", roundsRemaining = 2, canDecrement = true };
        sonTinh.AddDebuff(stun);
        // The shields made with 1 and 2 leave after one and two Draws, which leaves shields[1]
        // alone after the first.
        var shields = new[] { 1, 2 }.Select(n => new Buff(Buff.BuffType.SpellShield, n, sonTinh)).ToList();
        shields.ForEach(sonTinh.AddBuff);
        var auCo = Get<HeroCard>("HeroCard_Player_AuCo");
        var hoTinh = Get<HeroCard>("HeroCard_Player_HoTinh");
        // AuCo is hunted once and HoTinh twice, so HoTinh holds 2 stacks.
        auCo.GetHunted();
        hoTinh.GetHunted();
        hoTinh.GetHunted();

        // The Setup spell waits a round once set; a round spent in hand does not count.
        Draw();
        Assert.Equal(1, stun.roundsRemaining);
        Assert.False(sonTinh.FreeFromDebuff());
        Assert.Equal("This card got Stun for 1 rounds", Text("NotificationText_Text"));
        Assert.Equal(new[] { shields[1] }, sonTinh.buffs);
        // The spell is set in this round, so when the turn comes back it is still refused with the
        // wait notice.
        Cmd("drag SpellCard_Player_QuangTinh Card_Deal_Section");
        Until(() => !TurnManager.Instance.IsMyTurn());
        game.Opp.Send(OpCodes.PassTurn, "{\"isMyTurn\":true}");
        Until(TurnManager.Instance.IsMyTurn);
        Cmd("click SpellCard_Player_QuangTinh");
        Assert.Equal(CardTests.Wait, Text("NotificationText_Text"));

        Draw();
        Assert.True(stun.HasCompleted() && sonTinh.FreeFromDebuff());
        Assert.Empty(sonTinh.buffs);
        Cmd("click SpellCard_Player_QuangTinh");
        Assert.True(DiscardManager.Instance.isDiscarding);
        // Cancel leaves discard mode.
        Cmd("click ResetButton");
        Assert.False(DiscardManager.Instance.isDiscarding);

        // Hunt marks never count down; the hero pays them as damage when it attacks, once.
        Assert.Equal((2, 99), (hoTinh.debuffs[0].stacks, hoTinh.debuffs[0].roundsRemaining));
        // The first attack pays AuCo's single stack, leaving health 1 and no debuffs. The second
        // attack costs nothing more. HoTinh's two stacks kill it.
        auCo.Attack();
        Assert.Equal(1, auCo.cardData.health);
        Assert.Empty(auCo.debuffs);
        auCo.Attack();
        Assert.Equal(1, auCo.cardData.health);
        hoTinh.Attack();
        Assert.True(hoTinh.isDead);
    }
}

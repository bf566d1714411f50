/*
 * A spell card with one target: its owner picks a card through SkillPopupCanvas, the pick is
 * recorded and sent to the server as a chain effect, and the effect later kills that card.
 * ChooseTarget is the owner's path, adding the target, spawning the chain locally and calling the
 * server, while ClientRPC_ChooseTarget only records the target on the other side. PerformEffect
 * relies on target holding at least one card by then.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DG.Tweening;
using NakamaRuntime;
using UnityEngine;

public class TrieuLucTinh : SpellCard, ITarget {
    public List<Card> target { get; set; }
    public bool mainSkillHasTarget { get; set; }
    public bool subSkillHasTarget { get; set; }
    public int targetCount { get; set; }

    protected override void Start() {
        base.Start();
        // Created in Start, so target is null until then; the capacity of 1 matches the single
        // target PerformEffect uses.
        target = new List<Card>(1);
    }
    public void StartChoosingTarget() {
        // Runs on both sides when dropped; only the owner chooses, the other side gets it mirrored.
        if (!cardData.isPlayer) return;
        SkillPopupCanvas.Instance.canChooseTarget = true;
        SkillPopupCanvas.Instance.ShowNormal(this, cardData.showConfirmButton, cardData.showCancelButton);
    }

    public async Task ChooseTarget(Card card) {
        target.Add(card);
        PlaySceneManager.Instance.chainManager.SpawnChainEffect(this);
        await NakamaServer.Instance.ServerRPC_SpawnChainEffect(GetCardData());
    }

    public void ClientRPC_ChooseTarget(Card card) {
        target.Add(card);
    }

    public bool IsTargetValid(Card card) {
        return true;
    }

    protected override bool PassCondition() {
        // Find's result is used as a bool: the card passes only when some opponent hero has a slot
        // whose GetCombatState returns false.
        return GameManager.Instance.opponentCardManager.heroCards.Find(t => !t.slot.GetCombatState());
    }

    public override async Task PerformEffect() {
        Debug.Log(GetCardData().name + " start perform effect animation");
        // A one-second pause before the first chosen target dies.
        await Task.Delay(1000);
        await target[0].Die();
        Debug.Log(GetCardData().name + " perform effect");
    }
}

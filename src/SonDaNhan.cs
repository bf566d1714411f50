using System.Collections.Generic;
using System.Threading.Tasks;

/// <summary>
/// Hero whose skill marks the chosen enemy hero as hunted ("Săn lùng") on both clients.
/// </summary>
public class SonDaNhan : HeroCard, ITarget
{
    public List<Card> target { get; set; } = new List<Card>();
    public bool mainSkillHasTarget { get; set; } = true;
    public bool subSkillHasTarget { get; set; }
    public int targetCount { get; set; } = 1;

    protected override bool PassCondition()
    {
        return true;
    }

    public override void GetTargeted(Card source)
    {
    }

    public void StartChoosingTarget()
    {
        SkillPopupCanvas.Instance.canChooseTarget = true;
        SkillPopupCanvas.Instance.ShowNormal(this, cardData.showConfirmButton, cardData.showCancelButton);
    }

    public async Task ChooseTarget(Card card)
    {
        target.Add(card);
    }

    public void ClientRPC_ChooseTarget(Card card)
    {
        target.Add(card);
    }

    public bool IsTargetValid(Card card)
    {
        return card is HeroCard && !card.cardData.isPlayer && !card.isDead;
    }

    /// <summary>
    /// Both clients resolve the chain; only the owner marks the target and sends the mark, which
    /// the other side's CardManager.HuntCard puts on its copy.
    /// </summary>
    public override async Task PerformEffect()
    {
        if (!cardData.isPlayer) return;
        foreach (var hero in target)
        {
            ((HeroCard)hero).GetHunted();
            await NakamaServer.Instance.ServerRPC_HuntCard(hero.cardData);
        }
    }
}

/*
 * Base class for spell cards. When the player drops one, most types stop the timer and pass the
 * turn; Burst and Special then start target choosing or perform the effect at once. A face-down
 * Setup card can be activated by tap in the Setup phase once its round counter reaches zero. On
 * each phase change to the enum's default value, that counter falls for cards out of hand, and
 * used Burst, Setup and Counter cards die and leave their side's holder list.
 */
using System;
using System.Threading.Tasks;
using Cards;
using UnityEngine.EventSystems;
using Debug = UnityEngine.Debug;

public abstract class SpellCard : Card
{
    /// <summary>
    /// Starts at 1 in Initialize, so a Setup card needs one qualifying phase change after leaving
    /// the hand before it can be activated.
    /// </summary>
    private int remainingRoundToUse;
    private bool canPlay;

    /// <summary>
    /// Set by PerformEffect and by the drop path; ReduceRemainingRound kills used Burst, Setup and
    /// Counter cards.
    /// </summary>
    public bool used = false;
    /// <summary>
    /// Lets the opponent's board cards show details only once this is true.
    /// </summary>
    public bool flipped = false;

    public override CardData GetCardData()
    {
        return cardData;
    }

    public void Awake()
    {
        slot = GetComponent<Slot>();
    }

    public override void Initialize(CardData data)
    {
        data.cardDebuffList = new();
        cardData = data;
        name = data.isPlayer ? "SpellCard_Player_" + data.name : "SpellCard_Enemy_" + data.name;

        remainingRoundToUse = 1;


        TurnManager.Instance.OnPhaseChanged += ReduceRemainingRound;
        TurnManager.Instance.OnPhaseChanged += ReduceBuffOrDebuff;
    }

    protected override void ShowNotification()
    {
    }

    public override async Task PerformEffect()
    {
        used = true;
    }

    
    /// <summary>
    /// The switch runs only for player drops, but the Burst/Special block at the end runs for both
    /// sides. A Burst card that discards returns before that block, while a Special card that
    /// discards falls through to it.
    /// </summary>
    public override async void ExecuteWhenGetDropped(bool fromPlayer)
    {
        if (fromPlayer)
        {
            switch (cardData.spellType)
            {
                case SpellType.Burst:
                    if (!(this is ITarget))
                    {
                        Timer.Instance.StopTimer();
                        TurnManager.Instance.PassTurnAutomatically();
                    }

                    if (this is IDiscard burstCard)
                    {
                        burstCard.StartDiscarding();
                        return;
                    }
                    break;

                case SpellType.Setup:
                    Timer.Instance.StopTimer();
                    TurnManager.Instance.PassTurnAutomatically();
                    break;
                case SpellType.Continuous:
                    Timer.Instance.StopTimer();
                    TurnManager.Instance.PassTurnAutomatically();
                    break;
                case SpellType.Counter:
                    Timer.Instance.StopTimer();
                    TurnManager.Instance.PassTurnAutomatically();
                    break;
                case SpellType.Special:
                    Timer.Instance.StopTimer();
                    slot.cardVisual.CardSprite().FlipWhenPlayed(this);

                    if (!(this is ITarget))
                        TurnManager.Instance.PassTurnAutomatically();

                    if (this is IDiscard specialCard)
                        specialCard.StartDiscarding();
                    break;
            }
        }

        if (cardData.spellType == SpellType.Burst || cardData.spellType == SpellType.Special)
        {
            if (this is ITarget target)
            {
                target.StartChoosingTarget();
            }
            else
            {
                // used is set before awaiting, so it is already true even if the override's effect
                // is still pending.
                used = true;
                await PerformEffect();
            }
        }
    }

    /// <summary>
    /// The card leaves its side's holder list only after the base death completes.
    /// </summary>
    public override async Task Die()
    {
        await base.Die();

        if (cardData.isPlayer)
            CardHolderManager.Instance.playerSpellCardHolder.Cards().Remove(this);
        else
            CardHolderManager.Instance.opponentSpellCardHolder.Cards().Remove(this);
    }

    /// <summary>
    /// Opponent cards ignore debuffs. Only the name, free flag and rounds are copied, and the copy
    /// goes into both the card's list and its data.
    /// </summary>
    public override void AddDebuff(Debuff debuff)
    {
        if (!cardData.isPlayer) return;
        var newDebuff = new Debuff()
        {
            conditionName = debuff.conditionName,
            free = debuff.free,
            roundsRemaining = debuff.roundsRemaining
        };
        debuffs.Add(newDebuff);
        cardData.cardDebuffList.Add(newDebuff);
    }

    public override void AddBuff(Buff buff)
    {
        buffs.Add(buff);
    }

    private async void ReduceRemainingRound(Phase phase)
    {
        // Only the Phase enum's default (zero) value triggers this; every other phase change is
        // ignored.
        if (phase != default(Phase)) return;
        if (!slot.cardVisual.inHand && cardData.spellType != SpellType.Burst)
        {
            remainingRoundToUse--;
        }

        if (cardData.spellType == SpellType.Burst || cardData.spellType == SpellType.Setup ||
            cardData.spellType == SpellType.Counter)
        {
            if (used)
                await Die();
        }
    }

    /// <summary>
    /// Only the player's board cards react, and only in the Setup phase of the player's own turn.
    /// </summary>
    private void HandleEventsInSpellPhase()
    {
        if (!cardData.isPlayer) return;
        if (slot.cardVisual.inHand) return;
        if (!TurnManager.Instance.IsMyTurn())
        {
            NotificationText.Instance.ShowNormal(new Notification()
            {
                description = "You cannot act during opponent's turn"
            });
            return;
        }

        if (TurnManager.Instance.currentPhase != Phase.Setup) return;
        if (isUsingSkill || doneUsingSkill) return;

        if (cardData.spellType != SpellType.Burst && cardData.spellType != SpellType.Special)
        {
            // The flip happens before the debuff, round and condition checks, so a refused
            // activation still turns the card over.
            slot.cardVisual.CardSprite().FlipWhenPlayed(this);

            if (cardData.spellType == SpellType.Setup)
            {
                if (!FreeFromDebuff()) return;
                if (remainingRoundToUse > 0)
                {
                    NotificationText.Instance.ShowNormal(new Notification()
                        { description = "Ngươi phải chờ thêm 1 vòng để sử dụng lá úp" });
                    return;
                }

                if (!PassCondition())
                {
                    ShowNotification();
                    return;
                }

                AnimateCardWhenStartChoosingTarget();
                isUsingSkill = true;

                SkillPopupCanvas.Instance.ShowNormal(this, cardData.showConfirmButton, cardData.showCancelButton);

                // A card that discards starts discarding instead of choosing a target, even if it
                // also implements ITarget.
                if (this is IDiscard discardSetupCard)
                {
                    discardSetupCard.StartDiscarding();
                }
                else if (this is ITarget target)
                {
                    target.StartChoosingTarget();
                }
            }
        }
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
        if (isDead) return;
        pointerDownTime = UnityEngine.Time.time;
    }

    public override void OnPointerUp(PointerEventData eventData)
    {
        if (slot.wasDragged) return;

        pointerUpTime = UnityEngine.Time.time;

        if (pointerUpTime - pointerDownTime <= 0.25f)
        {
            if (GetSelectedAsTarget()) return;
            HandleEventsInSpellPhase();
        }
        else if (pointerUpTime - pointerDownTime > 0.5f && pointerUpTime - pointerDownTime < 1f)
        {
            // The opponent's cards show no details while in hand, or on the board until flipped.
            if (!cardData.isPlayer && slot.cardVisual.inHand) return;
            if (!cardData.isPlayer && !slot.cardVisual.inHand && !flipped) return;
            CardDetail.Instance.Show(this);
        }
    }

    private bool GetSelectedAsTarget()
    {
        if (DiscardManager.Instance.isDiscarding)
        {
            DiscardManager.Instance.ChooseForDiscarding(this);
            return true;
        }

        if (SkillPopupCanvas.Instance.canChooseTarget)
        {
            SkillPopupCanvas.Instance.ChooseTarget(this);
            return true;
        }

        return false;
    }
}

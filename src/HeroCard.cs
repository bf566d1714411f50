/*
 * A hero card. Initialize subscribes phase handlers, sets health to 2, and later registers the
 * card with its side's card manager. A short tap either selects the hero in pre-combat or starts
 * its skill in battle, and a 0.5–1 s press opens the detail view. Attack first turns Hunted stacks
 * into damage and then plays a lunge animation by tweening the parent RectTransform. Reset brings
 * the card back and clears both combat hero slots. TakeDamage adds its argument to health, so
 * damage arrives as a negative number.
 */
using System;
using System.Collections;
using System.Threading.Tasks;
using Cards;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public abstract class HeroCard : Card, IHuntedHandler
{
    /// <summary>
    /// Pause between the near-instant 30-unit jolt and the slower bounce-back in Attack.
    /// </summary>
    private readonly float waitTime = 0.075f;
    private readonly int cardFollowSpeed = 35;
    private readonly float bounceBackTime = 1;
    private readonly Ease bounceBackEase = Ease.OutExpo;
    /// <summary>
    /// Parent's anchored position captured in Awake; Reset tweens the parent back to it.
    /// </summary>
    private Vector2 originalPos;
    /// <summary>
    /// The attack animation moves this parent rect, not the card itself.
    /// </summary>
    private RectTransform parent;
    [HideInInspector] public bool canSelect;
    /// <summary>
    /// GetHunted increments this, while CheckHuntMarkCount reads the stack count from the Hunted
    /// debuff instead.
    /// </summary>
    public int huntMarkCount { get; set; }
    public abstract void GetTargeted(Card source);

    private void Awake()
    {
        slot = GetComponent<Slot>();
        parent = transform.parent.GetComponent<RectTransform>();
        originalPos = parent.anchoredPosition;
    }

    public override CardData GetCardData()
    {
        return cardData;
    }

    /// <summary>
    /// The phase subscriptions run before the hero-type check, so they happen for any data passed
    /// in. Health is forced to 2 whatever the data held.
    /// </summary>
    public override async void Initialize(CardData data)
    {
        TurnManager.Instance.OnPhaseChanged += ReduceBuffOrDebuff;
        TurnManager.Instance.OnPhaseChanged += ResetSkillState;
        TurnManager.Instance.OnPhaseChanged += AskIfPlayerWantToUseAbility;
        data.cardDebuffList = new();
        cardData = data;
        cardData.health = 2;
        cardData.showCancelButton = true;
        cardData.showConfirmButton = true;
        canSelect = true;

        // Everything below runs 500 ms after Initialize returns, so callers see cardData set
        // before the card is registered, named or its slot initialized.
        await Task.Delay(500);

        if (data.cardType != TypeOfCard.Hero) return;
        if (data.isPlayer)
        {
            GameManager.Instance.playerCardManager.heroCards.Add(this);
        }
        else
        {
            GameManager.Instance.opponentCardManager.heroCards.Add(this);
        }

        name = data.isPlayer ? "HeroCard_Player_" + data.name : "HeroCard_Enemy_" + data.name;

        slot.Initialize();
    }

    private void AskIfPlayerWantToUseAbility(Phase phase)
    {
    }

    public override void AddDebuff(Debuff newDebuff)
    {
        debuffs.Add(newDebuff);
    }

    public override void AddBuff(Buff buff)
    {
        buffs.Add(buff);
        Debug.Log("add buff", gameObject);
    }

    public override void ExecuteWhenGetDropped(bool fromPlayer)
    {
    }

    protected override void ShowNotification()
    {
    }

    /// <summary>
    /// When the side can still use its sub skill, this returns without any cost. Otherwise it takes
    /// 2 from that side's power.
    /// </summary>
    public override async Task PerformEffect()
    {
        if (cardData.isPlayer)
        {
            if (CardHolderManager.Instance.PlayerCanUseSubSkill()) return;
            CombatManager.Instance.playerPower.ChangePower(-2);
        }
        else
        {
            if (CardHolderManager.Instance.OpponentCanUseSubSkill()) return;
            CombatManager.Instance.opponentPower.ChangePower(-2);
        }
    }

    /// <summary>
    /// Example: 3 stacks calls TakeDamage(-3), so health goes from 2 to -1 and Die runs. The debuff
    /// is removed only after the damage task completes. Attack calls this without awaiting it.
    /// </summary>
    private async void CheckHuntMarkCount()
    {
        var huntedDebuff = debuffs.Find(t => t.conditionName == "Hunted");
        if (huntedDebuff == null) return;
        var huntMarkCount = huntedDebuff.stacks;
        await TakeDamage(-huntMarkCount);
        debuffs.Remove(huntedDebuff);
    }

    public void Attack()
    {
        var cardSprite = slot.cardVisual.CardSprite();
        var cardVisual = slot.cardVisual;
        var cardVisualTransformPosition = cardVisual.transform.position;
        CheckHuntMarkCount();

        // The isDead check runs right after CheckHuntMarkCount starts; the health change itself
        // happens before TakeDamage's first await.
        if (isDead) return;
        StartCoroutine(Attack());

        // Sequence: grow the sprite and hide the parent's Image, slide to the centre line at y =
        // -230, draw back 50, snap to y = 30 almost instantly, then ease back to -150. The
        // opponent branch mirrors every sign.
        IEnumerator Attack()
        {
            yield return new WaitForSeconds(0.25f);
            cardVisualTransformPosition = new Vector3(cardVisualTransformPosition.x, cardVisualTransformPosition.y,
                -200f);
            cardSprite.ChangeScale(1.25f, 0.6f, true, Ease.OutExpo);
            cardSprite.ChangeSortingOrder(2);
            parent.GetComponent<Image>().enabled = false;
            yield return new WaitForSeconds(0.2f);
            if (cardData.isPlayer)
            {
                parent.DOAnchorPos(new Vector2(0, -230), 0.5f).SetEase(Ease.OutExpo);
                yield return new WaitForSeconds(0.5f);
                parent.DOAnchorPosY(-50, 0.25f).SetRelative();
                yield return new WaitForSeconds(0.25f);
                // The follow speed is raised to 35 so the visual keeps up with the 0.005 s jolt;
                // Reset lowers it back to 15.
                cardVisual.ChangeFollowSpeed(cardFollowSpeed);
                parent.DOAnchorPosY(30, 0.005f).SetEase(Ease.InExpo);
                yield return new WaitForSeconds(waitTime);
                parent.DOAnchorPosY(-150, bounceBackTime).SetEase(bounceBackEase);
            }
            else
            {
                parent.DOAnchorPos(new Vector2(0, 230), 0.5f).SetEase(Ease.OutExpo);
                yield return new WaitForSeconds(0.5f);
                parent.DOAnchorPosY(50, 0.25f).SetRelative();
                yield return new WaitForSeconds(0.25f);
                slot.cardVisual.ChangeFollowSpeed(cardFollowSpeed);
                parent.DOAnchorPosY(-30, 0.005f).SetEase(Ease.InExpo);
                yield return new WaitForSeconds(waitTime);
                parent.DOAnchorPosY(150, bounceBackTime).SetEase(bounceBackEase);
            }
        }
    }

    /// <summary>
    /// Restores follow speed, sprite scale and position. Both combat hero slots are cleared only
    /// after 0.85 s, which is longer than the 0.55 s move.
    /// </summary>
    public void Reset()
    {
        slot.cardVisual.ChangeFollowSpeed(15);
        slot.cardVisual.CardSprite().ChangeScale(1, 0.5f, true, bounceBackEase);
        StartCoroutine(Reset());

        IEnumerator Reset()
        {
            parent.DOAnchorPos(originalPos, 0.55f).SetEase(Ease.OutExpo);
            yield return new WaitForSeconds(0.85f);
            CombatManager.Instance.SetPlayerHeroCard(null);
            CombatManager.Instance.SetOpponentHeroCard(null);
        }
    }

    /// <summary>
    /// When a skill popup is choosing a target, a tap on any hero, of either side, becomes that
    /// target. Otherwise only the player's current combat hero can start its skill, and only in the
    /// Battle phase, once per use.
    /// </summary>
    public void HandleEventsInSpellPhase()
    {
        if (!TurnManager.Instance.IsMyTurn()) return;
        if (SkillPopupCanvas.Instance.canChooseTarget)
        {
            SkillPopupCanvas.Instance.ChooseTarget(this);
            return;
        }

        if (!cardData.isPlayer) return;
        if (CombatManager.Instance.GetPlayerHeroCard() != this) return;
        if (TurnManager.Instance.currentPhase != Phase.Battle) return;
        if (isUsingSkill || doneUsingSkill) return;

        if (CardHolderManager.Instance.PlayerCanUseMainSkill() || CardHolderManager.Instance.PlayerCanUseSubSkill())
        {
            if (!FreeFromDebuff()) return;
            if (!PassCondition())
            {
                ShowNotification();
                return;
            }

            AnimateCardWhenStartChoosingTarget();
            // Set before the popup opens, so later taps stop at the isUsingSkill check above.
            isUsingSkill = true;

            // The main skill needs one number card and the sub skill two, so at most one of the
            // branches below runs.
            if (this is ITarget target)
            {
                if (CardHolderManager.Instance.PlayerCanUseMainSkill())
                {
                    if (target.mainSkillHasTarget)
                    {
                        target.StartChoosingTarget();
                    }
                    else
                    {
                        SkillPopupCanvas.Instance.ShowNormal(this, cardData.showConfirmButton, cardData.showCancelButton);
                    }
                }

                if (CardHolderManager.Instance.PlayerCanUseSubSkill())
                {
                    if (target.subSkillHasTarget)
                    {
                        target.StartChoosingTarget();
                    }
                    else
                    {
                        Debug.Log("only show normal");
                        SkillPopupCanvas.Instance.ShowNormal(this, cardData.showConfirmButton, cardData.showCancelButton);
                    }
                }
            }
            else
            {
                SkillPopupCanvas.Instance.ShowNormal(this, cardData.showConfirmButton, cardData.showCancelButton);
            }
        }
    }

    /// <summary>
    /// Toggles this hero's combat selection and sends its data on. The PreCombat requirement is
    /// completed while the slot reports combat state and undone when it is deselected.
    /// </summary>
    private void HandleEventsInPreCombatPhase()
    {
        if (isDead) return;
        if (!canSelect) return;
        if (!TurnManager.Instance.IsMyTurn()) return;
        if (!cardData.isPlayer) return;
        if (TurnManager.Instance.currentPhase != Phase.PreCombat) return;
        if (!FreeFromDebuff()) return;
        
        slot.Select_Or_Deselect_HeroCard();
        TurnManager.Instance.PassOpponentSelectedHeroCardData(cardData);

        if (slot.GetCombatState())
        {
            TurnManager.Instance.phaseTransitionController.CompletePhaseRequirements(Phase.PreCombat,
                "Choose 1 alive hero for combat");
        }
        else
        {
            TurnManager.Instance.phaseTransitionController.UndoCompletePhaseRequirements();
        }
    }

    /// <summary>
    /// Example: health 2 with damage -2 gives 0, and Die is awaited. Positive values heal.
    /// </summary>
    public virtual async Task TakeDamage(int damage)
    {
        cardData.health += damage;
        slot.cardVisual.CardSprite().Hero_OnTakeDamage(cardData.health);

        if (cardData.health <= 0)
        {
            await Die();
        }
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
        pointerDownTime = Time.time;
    }

    public override void OnPointerUp(PointerEventData eventData)
    {
        pointerUpTime = Time.time;

        // A press of 0.25 s or less counts as a tap and runs both handlers; each one checks its
        // own phase. Presses strictly between 0.5 and 1 s show details, and every other duration
        // does nothing.
        if (pointerUpTime - pointerDownTime <= 0.25f)
        {
            HandleEventsInPreCombatPhase();
            HandleEventsInSpellPhase();
        }
        else if (pointerUpTime - pointerDownTime > 0.5f && pointerUpTime - pointerDownTime < 1f)
        {
            CardDetail.Instance.Show(this);
        }
    }

    /// <summary>
    /// The first call adds a Hunted debuff with 1 stack, 99 rounds and no decrement. Later calls
    /// only add a stack.
    /// </summary>
    public void GetHunted()
    {
        if (debuffs.Find(t => t.conditionName == "Hunted") == null)
        {
            var debuff = new Debuff
            {
                conditionName = "Hunted",
                roundsRemaining = 99,
                free = false,
                canDecrement = false,
                stacks = 1
            };
            debuffs.Add(debuff);
        }
        else
        {
            debuffs.Find(t => t.conditionName == "Hunted").stacks++;
        }

        huntMarkCount++;
    }
}

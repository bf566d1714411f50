/*
 * A number card. When dropped, it adds its power to the dropping side's power total after a delay
 * and shows a punch tween and a "+power" popup. For the player it also sets the local attack state
 * and tells the Nakama server. PassCondition limits plays by the level of the player's combat
 * hero. A tap picks the card as a discard or skill target, and a 0.5–1 s press shows its details.
 */
using System;
using System.Threading.Tasks;
using Cards;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

public class NumberCard : Card
{
    private void Awake()
    {
        slot = GetComponent<Slot>();
    }

    public override CardData GetCardData()
    {
        return cardData;
    }

    public override async void Initialize(CardData data)
    {
        data.cardDebuffList = new();
        cardData = data;
        cardData.flipWhenPlayed = true;

        await Task.Delay(500);

        // The name reads trait[0], so the data needs at least one trait; it is set 500 ms after
        // Initialize.
        name = data.isPlayer
            ? $"NumberCard_Player_{data.trait[0]}_{data.power}"
            : $"NumberCard_Enemy_{data.trait[0]}_{data.power}";
    }

    private async void SetCombatState()
    {
        CombatManager.Instance.SetAttackState_Player();
        // SetCombatState is async void, so ChangePower does not wait for this server call.
        await NakamaServer.Instance.ServerRPC_SetCombatState(true);
    }

    private void Tween()
    {
        slot.cardVisual.CardSprite().transform.DOPunchRotation(Vector3.forward * 10, 0.2f, 20);
        slot.cardVisual.CardSprite().transform.DOScale(1.25f, 0.15f).SetEase(Ease.OutBack);
    }

    private void SpawnAttackPower(bool fromPlayer)
    {
        var attackPowerPopup = new SpawnAttackPowerPopup
        {
            isPlayer = fromPlayer,
            text = "+" + cardData.power,
            position = VectorStringSerializer.SerializeVector3(new Vector3(230, 209))
        };
        PlaySceneManager.Instance.SpawnAttackPowerPopup(attackPowerPopup);
    }

    /// <summary>
    /// Player drops wait 550 ms and add power before the tween and popup. Opponent drops wait 1000
    /// ms and add power after them.
    /// </summary>
    private async void ChangePower(bool fromPlayer)
    {
        if (fromPlayer)
        {
            SetCombatState();
            await Task.Delay(550);
            CombatManager.Instance.playerPower.ChangePower(cardData.power);
            Tween();
            SpawnAttackPower(fromPlayer);
        }
        else
        {
            await Task.Delay(1000);
            Tween();
            SpawnAttackPower(fromPlayer);
            CombatManager.Instance.opponentPower.ChangePower(cardData.power);
        }
    }

    public override async Task PerformEffect()
    {
    }

    /// <summary>
    /// Assumes the player has a combat hero. Heroes of level 1 and 2 have their own rules, and any
    /// other level always fails.
    /// </summary>
    protected override bool PassCondition()
    {
        switch (CombatManager.Instance.GetPlayerHeroCard().cardData.level)
        {
            case 1:
                return PassConditionForLevelOneHero();
            case 2:
                return PassConditionForLevelTwoHero();
            default:
                return false;
        }
    }

    protected override void ShowNotification()
    {
    }

    //---------------------------------DEBUFFS-------------------------------
    private bool PassConditionForLevelOneHero()
    {
        // If player have already played their first number card -> return falses
        if (CardHolderManager.Instance.playerNumberCardHolder.HasPlayedFirstNumberCard())
        {
            return false;
        }

        return true;
    }

    private bool PassConditionForLevelTwoHero()
    {
        // Example: one card held passes, and two or more fail.
        if (CardHolderManager.Instance.playerNumberCardHolder.Cards().Count >= 2)
        {
            return false;
        }

        return true;
    }

    public override void AddDebuff(Debuff newDebuff)
    {
    }
    public override void AddBuff(Buff buff)
    {
    }
    //--------------------------------------------------------------------------
    public override void ExecuteWhenGetDropped(bool fromPlayer)
    {
        // ChangePower is async void, so isSpecialCase is cleared before the delayed power change
        // lands.
        ChangePower(fromPlayer);
        GameManager.Instance.isSpecialCase = false;
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
        if (isDead) return;
        pointerDownTime = Time.time;
    }

    public override void OnPointerUp(PointerEventData eventData)
    {
        // A drag release is not treated as a tap or a long press.
        if (slot.wasDragged) return;
        pointerUpTime = Time.time;

        if (pointerUpTime - pointerDownTime <= 0.25f)
        {
            if (GetSelectedAsTarget()) return;
        }
        else if (pointerUpTime - pointerDownTime > 0.5f && pointerUpTime - pointerDownTime < 1f)
        {
            CardDetail.Instance.Show(this);
        }
    }

    /// <summary>
    /// Discard selection takes precedence over skill targeting; true tells OnPointerUp the tap was
    /// used.
    /// </summary>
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

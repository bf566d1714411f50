/*
 * Abstract base for cards. Start subscribes to turn, play and card-holder events to toggle the
 * hand glow, and subclasses supply the data, the playability condition, the notification and
 * buff/debuff handling. The phase helpers reset skill flags and age buffs and debuffs only at the
 * Draw phase. The glow logic and CardIsPlayable both check the turn, debuffs and the subclass's
 * PassCondition. Die and Revive flip the sprite; dead non-hero cards go to the graveyard, while a
 * hero's death triggers a check on all heroes.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Cards;
using DG.Tweening;
using EditorAttributes;
using UnityEngine;
using UnityEngine.EventSystems;
using Void = EditorAttributes.Void;

[DefaultExecutionOrder(0)]
public abstract class Card : MonoBehaviour, IDebuff, IPointerUpHandler, IPointerDownHandler //PointerDown etc triggers only when the object has a 3d colider
{
    public CardData cardData;
    public Slot slot;
    
    public bool isDead;
    /// <summary>
    /// isUsingSkill and doneUsingSkill are both cleared at the Draw phase, and PerformEffect sets
    /// doneUsingSkill.
    /// </summary>
    public bool isUsingSkill;
    public bool doneUsingSkill;
    
    /// <summary>
    /// Buffs remove themselves from this list once their rounds run out, so any loop over it must
    /// iterate a copy.
    /// </summary>
    public List<Buff> buffs = new List<Buff>();
    /// <summary>
    /// Expired debuffs stay in this list and are only marked free, which FreeFromDebuff and the
    /// glow checks read through HasCompleted.
    /// </summary>
    public List<Debuff> debuffs = new List<Debuff>();
    
    protected float pointerDownTime;
    protected float pointerUpTime;

    #region Abstract methods

    public abstract CardData GetCardData();
    protected abstract bool PassCondition();
    protected abstract void ShowNotification();
    public abstract void AddDebuff(Debuff newDebuff);
    public abstract void AddBuff(Buff buff);
    public abstract void ExecuteWhenGetDropped(bool fromPlayer);
    
    #endregion


    /// <summary>
    /// Needs the TurnManager, GameManager and CardHolderManager instances to exist before this
    /// runs, since it subscribes to their events directly.
    /// </summary>
    protected virtual void Start()
    {
        TurnManager.Instance.OnGetTurn += ShowGlowIfPossible;
        TurnManager.Instance.OnPassTurn += HideGlow;
        
        GameManager.Instance.playerCardManager.OnPlayCard += ShowGlowIfPossible;
        
        CardHolderManager.Instance.OnShowCardGlow += ShowGlow;
        CardHolderManager.Instance.OnHideCardGlow += HideGlow;
    }

    #region Start of Round Stuff

    protected void ResetSkillState(Phase phase)
    {
        if(phase != Phase.Draw)
            return;
        doneUsingSkill = false;
        isUsingSkill = false;
    }
    
    protected void ReduceBuffOrDebuff(Phase phase)
    {
        if(phase != Phase.Draw)
            return;
        
        // Both the data's own debuff list and this card's debuffs list are aged, and each Debuff
        // only counts down when its canDecrement is set.
        foreach (var debuff in cardData.cardDebuffList)
        {
            debuff.DecrementRoundsRemaining();
        }

        foreach (var debuff in debuffs)
        {
            debuff.DecrementRoundsRemaining();
        }
        
        // Iterates a copy because Buff.DecrementRoundsRemaining removes expired buffs from buffs,
        // and changing the live list during foreach would throw.
        foreach (var buff in new List<Buff>(buffs))
        {
            buff.DecrementRoundsRemaining();
        }

    }

    #endregion
    
    #region Show Glow Stuff
    
    /// <summary>
    /// Waits 1.5 s before reading the turn and card state, so every check below sees the state at
    /// that moment rather than at the time of the event.
    /// </summary>
    protected async void ShowGlowIfPossible(object sender, EventArgs e)
    {
        await Task.Delay(1500);
        
        if(!TurnManager.Instance.IsMyTurn())
            return;
        
        if(!cardData.isPlayer || isDead || !slot.cardVisual.inHand)
            return;
        
        // Clears any existing glow first, so a card that no longer qualifies in the current phase
        // ends up unlit.
        slot.cardVisual.CardSprite().HideGlow();

        switch (TurnManager.Instance.currentPhase)
        {
            case Phase.Battle:
                SpellCard battleSpellCard = this as SpellCard; //Spell card
                if (battleSpellCard != null)
                {
                    // In battle, only Burst and Special spells may glow.
                    if (battleSpellCard.cardData.spellType == SpellType.Burst || battleSpellCard.cardData.spellType == SpellType.Special)
                    {
                        if (battleSpellCard.PassCondition() && debuffs.TrueForAll(t => t.HasCompleted())) //Card is free and available cmd; //Can play
                        {
                            slot.cardVisual.CardSprite().ShowGlow();
                        }
                    }
                }
                break;
            // In Setup any spell type except Burst may glow, so Special spells qualify in both
            // Setup and Battle.
            case Phase.Setup:
                SpellCard setupSpellCard = this as SpellCard; //Spell card
                if (setupSpellCard != null)
                    if (setupSpellCard.cardData.spellType != SpellType.Burst) //Burst Card //The only way to use it
                    {
                        if(setupSpellCard.PassCondition() && debuffs.TrueForAll(t => t.HasCompleted())) //Card is free and available cmd; //Can play
                            slot.cardVisual.CardSprite().ShowGlow();
                    }
                break;
            // Number cards glow on PassCondition alone, without the debuff check that spells need.
            case Phase.NumberCard:
                NumberCard numberCard = this as NumberCard;
                if (numberCard != null)
                {
                    if (!numberCard.PassCondition())
                        return;
                    
                    slot.cardVisual.CardSprite().ShowGlow();
                }
                break;
        }
    }

    private void HideGlow(object sender, EventArgs e)
    {
        if(!slot.cardVisual.inHand)
            return;
        slot.cardVisual.CardSprite().HideGlow();
    }

    private void ShowGlow(object sender, EventArgs e)
    {
        if(!slot.cardVisual.inHand)
            return;
        slot.cardVisual.CardSprite().ShowGlow();
    }
    
    #endregion
    
    public virtual void Initialize(CardData data)
    {
        
    }
    
    /// <summary>
    /// Returns false for dead cards. Otherwise it stops at the first debuff that is not free, shows
    /// a notification naming it with its remaining rounds, and returns false.
    /// </summary>
    public bool FreeFromDebuff()
    {
        if (isDead)
            return false;
        foreach (var debuff in debuffs)
        {
            if(!debuff.HasCompleted())
            {
                NotificationText.Instance.ShowNormal(new Notification()
                {
                    description = $"This card got {debuff.conditionName} for {debuff.roundsRemaining} rounds"
                });
                
                return false;
            }
        }

        return true;
    }

    #region Perform Effect

    /// <summary>
    /// The base effect only marks the skill as used and then waits one second.
    /// </summary>
    public virtual async Task PerformEffect()
    {
        doneUsingSkill = true;
        await Task.Delay(1000);
    }

    #endregion


    

    #region Show Visual
    
    public async Task ShowVisual_SendToServer() //This cmd is used when a card need to be shown to the other side
    {
        ShowVisual_Client();
    }
    
    protected void ShowVisual_Client()
    {
        // FastBeyond360 makes the tween perform a full turn instead of treating 360° as the
        // starting angle and not moving.
        slot.cardVisual.CardSprite().transform.DOLocalRotate(Vector3.forward * 360, 0.5f, RotateMode.FastBeyond360);
    }
    
    #endregion
    
    /// <summary>
    /// Brings the card back at 1 health and sets the displayed number to match.
    /// </summary>
    public void Revive()
    {
        Debug.Log(this.name + " revived");
        isDead = false;
        cardData.health = 1;

        slot.cardVisual.CardSprite().Flip();
        slot.cardVisual.CardSprite().ChangeMainText(1);
    }

    protected bool CanPerform()
    {
        if (isDead)
            return false;
        return true;
    }
    
    public virtual async Task GetTargeted()
    {
        await Task.Delay(100);
    }

    /// <summary>
    /// isDead is set first, so CanPerform, FreeFromDebuff and the glow checks already reject the
    /// card while the rest runs. Any chain effect of this card that is still queued is then
    /// dropped.
    /// </summary>
    public virtual async Task Die()
    {
        isDead = true;
        
        slot.cardVisual.CardSprite().Flip();
        Debug.Log(GetCardData().name + " died", this.gameObject);
        DestroyChainEffectIfPossible();
        
        // Heroes stay in place and show zero damage before the all-heroes check. Other cards are
        // scaled back, switched off and sent to the graveyard.
        if (this is HeroCard)
        {
            slot.cardVisual.CardSprite().Hero_OnTakeDamage(0);
            GameManager.Instance.playerCardManager.CheckIfAllHeroDied();
        }
        else
        {
            slot.cardVisual.transform.DOScale(1, 0.15f); //Remove shadow
            slot.cardVisual.ChangeState(false);
            GraveyardManager.Instance.SendToGraveyard(this);
        }
        
    }

    private void DestroyChainEffectIfPossible()
    {
        if (ChainManager.Instance.cardEffectsList.Contains(this))
        {
            ChainManager.Instance.DestroyEffect(this);
        }
    }

    //Decide if this card can be played? if not send a notification
    public bool CardIsPlayable()
    {
        //Is my turn
        if (!TurnManager.Instance.IsMyTurn())
            return false;
        
        //Debuffs
        if (this is IDebuff && !FreeFromDebuff())
            return false;
        
        //Card is not number card, its type is spell card
        if (this is SpellCard spellCard)
        {
            // Spells are blocked without a notification while the player's health state forbids
            // them. Burst, Counter and Continuous spells also need PassCondition, and a failure
            // shows the subclass's notification; spell types not listed here skip that check.
            if (!HealthManager.Instance.playerHealth.canPlaySpell)
                return false;

            if (spellCard.cardData.spellType == SpellType.Burst)
            {
                if (!PassCondition())
                {
                    ShowNotification();
                    return false;
                }
            }

            if (spellCard.cardData.spellType == SpellType.Counter)
            {
                if (!PassCondition())
                {
                    ShowNotification();
                    return false;
                }
            }

            if (spellCard.cardData.spellType == SpellType.Continuous)
            {
                if (!PassCondition())
                {
                    ShowNotification();
                    return false;
                }
            }

        }
        
        //Card is number card
        if (this is NumberCard)
        { 
            // Number cards fail without a notification when PassCondition is false, unlike the
            // spells above.
            if (!PassCondition())
                return false;
            
        }

        return true;
    }

    /// <summary>
    /// Lifts the card: tilt is turned on, the sprite scales up 5% and moves 0.5 toward negative
    /// local z over 0.15 s. The stop method below reverses each of these steps.
    /// </summary>
    public void AnimateCardWhenStartChoosingTarget()
    {
        slot.cardVisual.TurnCardTiltOn();
        
        slot.cardVisual.CardSprite().gameObject.transform.DOScale(1.05f, 0.15f).SetEase(Ease.OutBack);
        slot.cardVisual.CardSprite().gameObject.transform.DOLocalMove(Vector3.forward * -0.5f, 0.15f).SetEase(Ease.OutBack);
    }
    
    public void AnimateCardWhenStopChoosingTarget()
    {
        slot.cardVisual.TurnCardTiltOff();

        slot.cardVisual.CardSprite().gameObject.transform.DOScale(1, 0.15f).SetEase(Ease.InBack);
        slot.cardVisual.CardSprite().gameObject.transform.DOLocalMove(Vector3.zero, 0.15f).SetEase(Ease.InBack).OnComplete(() =>
        {
        });
    }

    //Used for number cards mostly
    public virtual async Task UseAbilityOnCombatPhase()
    {
        Debug.Log(name + " use effects on combat", this.gameObject);
    }
    
    
    public virtual void OnPointerDown(PointerEventData eventData)
    {
        Debug.Log("pointer down");
    }
    
    public virtual void OnPointerUp(PointerEventData eventData)
    {
        Debug.Log("pointer up");
    }
}

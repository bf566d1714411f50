/*
 * Confirms the card selected in SkillPopupCanvas. On click, a hero with a usable skill that needs
 * targets stops until enough targets are chosen, and any other targeting card except SonDaNhan
 * needs at least one target or a notice is shown. After that the popup hides and the card
 * animates. Setup and Counter spells are sent to the server to flip onto the field and Burst
 * spells act at once and pass the turn. Apart from Burst, every card then stops the timer, passes
 * the turn and spawns a chain effect both locally and through the server. While shown, Update
 * relabels the button every frame as valid or invalid from the same target counts.
 */
using Cards;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ConfirmButton : MonoBehaviour
{
    private Button button;
    private CanvasGroup canvasGroup;
    
    [SerializeField] private Image disabledIcon;
    [SerializeField] private TextMeshProUGUI text;

    public bool show;
    void Awake()
    {
        button = GetComponent<Button>();
        button.onClick.AddListener(ConfirmUsingEffect);
        canvasGroup = GetComponent<CanvasGroup>();
    }

    private async void ConfirmUsingEffect()
    {
        /* 
            - Spellcard phe my: active lap tuc
            - Spellcard setup: luot sau moi active
        */

        Card card = SkillPopupCanvas.Instance.selectedCard;

        // Hero tool
        if(card is ITarget && card as SonDaNhan == null)
        {
            // Hero tool
            if(card is HeroCard)
            {
                // The main-skill and sub-skill checks are independent, and both run when both
                // skills are usable; a hero short of targets returns without any notice.
                if(CardHolderManager.Instance.PlayerCanUseMainSkill())
                {
                    if((card as ITarget).mainSkillHasTarget)
                    {
                        if((card as ITarget).target.Count < (card as ITarget).targetCount)
                        {
                            return;
                        }
                    }
                }

                if(CardHolderManager.Instance.PlayerCanUseSubSkill())
                {
                    if((card as ITarget).subSkillHasTarget)
                    {
                        if((card as ITarget).target.Count < (card as ITarget).targetCount)
                        {
                             return;
                        }
                    }
                }
            }
            // Spell tool 
            else if((card as ITarget).target.Count == 0)
            {
                NotificationText.Instance.ShowNormal(new Notification(){description = "Ngươi phải chọn mục tiêu"});
                return;
            }
        }

        // Hide popup
        SkillPopupCanvas.Instance.Hide();

        // Animation
        card.AnimateCardWhenStopChoosingTarget();

        // Spell card: add to field if not burst (burst do not need any target to do stuffs)
        if(card is SpellCard)
        {
            // Setup and Counter spells are flipped onto the field and then fall through to passing
            // the turn and spawning the chain effect; Continuous and Special spells fall through
            // without a flip.
            if((card as SpellCard).cardData.spellType == SpellType.Setup || (card as SpellCard).cardData.spellType == SpellType.Counter)
            {
                // Setup/Counter card add the to the field
                await NakamaServer.Instance.ServerRPC_FlipCard(card.cardData);
            }
            else if((card as SpellCard).cardData.spellType == SpellType.Burst)
            {
                // Apply card effect immediately 
                await card.PerformEffect();
                // Burst returns here, so it never spawns a chain effect.
                Timer.Instance.StopTimer();
                TurnManager.Instance.PassTurnAutomatically();
                return;
            }
        }

        Timer.Instance.StopTimer();
        TurnManager.Instance.PassTurnAutomatically();

        // Chain effect
        ChainManager.Instance.SpawnChainEffect(card);
        await NakamaServer.Instance.ServerRPC_SpawnChainEffect(card.cardData);
        
    }   

    public void SetValid()
    {
        text.text = "Xác\nnhận";
        disabledIcon.enabled = false;
    }

    public void SetInvalid()
    {
        text.text = "Chưa\nhợp lệ";
        disabledIcon.enabled = true;
    }

    private void Update()
    {
        if(!show)
        {
            return;
        }
        

        Card card = SkillPopupCanvas.Instance.selectedCard;

        // The main skill needs one number card and the sub skill two, so at most one check sets
        // the label.
        if(card is HeroCard && card as ITarget != null)
        {
            if(card as ITarget != null)
            {
                if(CardHolderManager.Instance.PlayerCanUseMainSkill())
                {
                    if((card as ITarget).mainSkillHasTarget)
                    {
                        if((card as ITarget).target.Count < (card as ITarget).targetCount)
                        {
                            SetInvalid();
                        }
                        else
                        {
                            SetValid();
                        }
                    }
                    else
                    {
                        SetValid();
                    }
                }

                // This check runs after the main-skill one, so when both skills are usable its
                // label is the one left on screen.
                if(CardHolderManager.Instance.PlayerCanUseSubSkill())
                {
                    if((card as ITarget).subSkillHasTarget)
                    {
                        if((card as ITarget).target.Count < (card as ITarget).targetCount)
                        {
                            SetInvalid();
                        }
                        else
                        {
                            SetValid();
                        }
                    }
                    else
                    {
                        SetValid();
                    }
                }
            }
           
        }
        
        else if(card as ITarget != null)
        {
            // For non-hero targeting cards the label needs the full targetCount, while the click
            // itself only requires a non-empty target list.
            if((card as ITarget).target.Count < (card as ITarget).targetCount)
            {
                SetInvalid();
            }
            else
            {
                SetValid();
            }
        }
        
        else 
        {
            // Cards that take no targets always show the confirm label.
            SetValid();
        }
    }

    public void Show()
    {
        show = true;
        canvasGroup.alpha = 1f;
        canvasGroup.interactable = true;
        canvasGroup.blocksRaycasts = true;
        
        // Only Show turns the button back on; Hide leaves button.interactable alone and blocks
        // input through the canvas group.
        button.interactable= true;
    }

    public void Hide()
    {
        // With show false, Update returns early, so the last label stays until the next Show.
        show = false;
        canvasGroup.alpha = 0f;
        canvasGroup.interactable= false;
        canvasGroup.blocksRaycasts = false;
    }

    
}

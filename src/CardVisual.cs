/*
 * Draws a card that trails a logical Slot. Initialize stores the slot, reparents this object under
 * the owner's holder section, picks the player or opponent curve and subscribes to the slot's
 * drag, pointer and selection events. After Initialize, every Update eases the card toward the
 * slot plus a lift from the hand curve, turns its lag behind the slot into a z rotation, and tilts
 * tiltParent with an idle wobble or the curve's rotation. Slot events change sibling order,
 * sorting order, the shadow, and DOTween scale or punch animations. inHand chooses between hand
 * and board scales and tilt rules, and tween id 2 links the selection punch rotation to the calls
 * that kill it.
 */
using DG.Tweening;
using EditorAttributes;
using UnityEngine;

/// <summary>
/// Controls card visual behaviors and effects
/// </summary>
public class CardVisual : MonoBehaviour
{
    [Header("Parents, Slots, Visuals")]
    [SerializeField] private bool hide;
    /// <summary>
    /// Assigned by Initialize; Update does nothing until both this and the initialized flag are
    /// set.
    /// </summary>
    [SerializeField, HideField(nameof(hide))] private Slot slot;
    [SerializeField, HideField(nameof(hide))] private CardSprite cardSprite;
    [SerializeField, HideField(nameof(hide))] public Transform shadow;
    [SerializeField, HideField(nameof(hide))] private Transform shakeParent;
    [SerializeField, HideField(nameof(hide))] private Transform tiltParent;
    
    [Header("Follow, Rotation, Tilt values")]
    [SerializeField] private bool hideValue;
    [SerializeField, HideField(nameof(hideValue))] private float followSpeed;
    [SerializeField, HideField(nameof(hideValue))] private float rotationAmount;
    [SerializeField, HideField(nameof(hideValue))] private float rotationSpeed;
    [SerializeField, HideField(nameof(hideValue))] private float tiltSpeed;

    [Header("Curve settings")]
    [SerializeField] private CurveParameters playerCurve;
    [SerializeField] private CurveParameters opponentCurve;
    /// <summary>
    /// Overwritten in InitVisual with playerCurve or opponentCurve, so the value serialized here is
    /// not used after Initialize.
    /// </summary>
    [SerializeField] private CurveParameters curve;
    /// <summary>
    /// These start at the same values TurnCardTiltOn sets, but Awake calls TurnCardTiltOff, so the
    /// idle wobble stays off until TurnCardTiltOn is called.
    /// </summary>
    private float manualTiltAmount = 15f;
    private float tiltModifier = 0.45f;

    [Header("Private variables for movement (Slot)")]
    private Vector3 movementDelta;
    private Vector3 rotationDelta;
    private float curveYOffset;
    private float curveRotationOffset;
    
    public bool isPlayer; 
    public bool isChampion;
    /// <summary>
    /// Set only at the end of Initialize, so Update skips every frame before the slot, curve and
    /// events are in place.
    /// </summary>
    private bool initialized = false;


    [Header("State tracking")] 
    [SerializeField] public bool inHand;
    /// <summary>
    /// Recorded on draw as the sibling index plus 10, the same value handed to the sprite's sorting
    /// order.
    /// </summary>
    public int sortingIndex;

    [ButtonField(nameof(FlipCard))]
    [SerializeField] private Void flipCard;

    public Slot Slot()
    {
        return slot;
    }

    private void Awake()
    {
        initialized = false;
        inHand = false;
        TurnCardTiltOff();
    }

    /// <summary>
    /// slot.card must already have card data; isChampion is true only for the Hero card type.
    /// </summary>
    public void Initialize(Slot slot)
    {
        this.slot = slot;
        isPlayer = slot.card.GetCardData().isPlayer;
        isChampion = slot.card.GetCardData().cardType == Cards.TypeOfCard.Hero;
        
        InitTransform();
        InitVisual();
        InitEvents();

        initialized = true;
    }

    private void InitTransform()
    {
        // Heroes go under child 0 of the owner's card holder, while Spell and Num cards share
        // child 1; any other card type leaves this null, and SetParent(null) moves the object to
        // the scene root.
        Transform cardHolderSection = null;
        switch (slot.card.GetCardData().cardType)
        {
                case Cards.TypeOfCard.Hero:
                    cardHolderSection = isPlayer? CardHolderManager.Instance.playerCardManager.cardHolder.transform.GetChild(0) : CardHolderManager.Instance.opponentCardManager.cardHolder.transform.GetChild(0);
                    break;
                case Cards.TypeOfCard.Spell:
                    cardHolderSection = isPlayer? CardHolderManager.Instance.playerCardManager.cardHolder.transform.GetChild(1) : CardHolderManager.Instance.opponentCardManager.cardHolder.transform.GetChild(1);
                    break;
                case Cards.TypeOfCard.Num:
                    cardHolderSection = isPlayer? CardHolderManager.Instance.playerCardManager.cardHolder.transform.GetChild(1) : CardHolderManager.Instance.opponentCardManager.cardHolder.transform.GetChild(1);
                    break;
        }
        // Takes the slot's x and y but keeps this object's own z.
        transform.position = new Vector3(slot.transform.position.x, slot.transform.position.y, transform.position.z);
        // SetParent keeps the world position by default, so the position just set survives the
        // reparenting.
        transform.SetParent(cardHolderSection);

        if (slot.card.cardData.cardType == Cards.TypeOfCard.Hero)
        {
            // 1.275 matches the hero resting scale that PointerUp returns to.
            transform.localScale = Vector3.one * 1.275f;
        }
        else
        {
            transform.localScale = Vector3.one;
        }
    }

    private void InitVisual()
    {
        cardSprite.Initialize(this);
        // Uses the sibling index after reparenting; the third child of a Spell card is named
        // "Card_3_Spell".
        name = $"Card_{transform.GetSiblingIndex() + 1}_{slot.card.GetCardData().cardType}";
        curve = isPlayer ? playerCurve : opponentCurve;
    }

    private void InitEvents()
    {
        slot.OnDragEvent.AddListener(Drag);
        slot.OnBeginDragEvent.AddListener(BeginDrag);
        slot.OnEndDragEvent.AddListener(EndDrag);
        slot.OnChangeParent.AddListener(Slot_OnGetDroppedToNewSlot);
        slot.OnSelectHeroCard.AddListener(Slot_OnSelectHeroCard);
        slot.OnDeselectHeroCard.AddListener(Slot_OnDeselectHeroCard);
        slot.OnPointerDownEvent.AddListener(PointerDown);
        slot.OnPointerUpEvent.AddListener(PointerUp);

        // Only non-hero cards follow the player hand's sorting-order event; each call to
        // Initialize adds every listener again.
        if (slot.card.cardData.cardType == Cards.TypeOfCard.Hero) return;
        CardHolderManager.Instance.playerHand.OnChangeCardVisualSortingOrder += ChangeSortingOrder;
    }

    private void ChangeSortingOrder(object sender, System.EventArgs e)
    {
        // The sorting order is the sibling index plus 10, so sibling 2 sorts at 12; Drag's fixed
        // order of 50 stays above this while there are fewer than 40 siblings.
        cardSprite.ChangeSortingOrder(transform.GetSiblingIndex() + 10);
    }
    
    public void ChangeShadowOffset(bool change)
    {
        if (change)
        {
            // Pushes the shadow 20 units along local z while a drag is in progress.
            shadow.transform.localPosition = Vector3.forward * 20f;
        }
        else
        {
            shadow.transform.localPosition = Vector3.zero;
        }
    }

    /// <summary>
    /// On press, the card grows by state and type over 0.15 s with an OutBack overshoot: 1.45 in
    /// hand, 1.325 for a hero on the board, 1.05 for other board cards; a board card of any other
    /// type gets no tween.
    /// </summary>
    private void PointerDown(Slot slot)
    {
        float handScaleTo = 1.45f;
        float heroScaleTo = 1.325f;
        float cardScaleTo = 1.05f;
        if(!inHand && slot.card.cardData.cardType == Cards.TypeOfCard.Hero)
        {
            transform.DOScale(heroScaleTo, 0.15f).SetEase(Ease.OutBack);
        }
        else if(!inHand && slot.card.cardData.cardType == Cards.TypeOfCard.Spell)
        {
            transform.DOScale(cardScaleTo, 0.15f).SetEase(Ease.OutBack);
        }
        else if(!inHand && slot.card.cardData.cardType == Cards.TypeOfCard.Num)
        {
            transform.DOScale(cardScaleTo, 0.15f).SetEase(Ease.OutBack);
        }
        else if(inHand)
        {
            transform.DOScale(handScaleTo, 0.15f).SetEase(Ease.OutBack);
        }
        
    }
    
    /// <summary>
    /// On release, the card returns to its resting scale: 1.35 in hand, 1.275 for a hero, and 1 for
    /// Spell and Num cards.
    /// </summary>
    private void PointerUp(Slot slot)
    {
        float handScaleTo = 1.35f;
        float heroScaleTo = 1.275f;
        float cardScaleTo = 1f;
        if(!inHand && slot.card.cardData.cardType == Cards.TypeOfCard.Hero)
        {
            transform.DOScale(heroScaleTo, 0.15f).SetEase(Ease.OutBack);
        }
        else if(!inHand && slot.card.cardData.cardType == Cards.TypeOfCard.Spell)
        {
            transform.DOScale(cardScaleTo, 0.15f).SetEase(Ease.OutBack);
        }
        else if(!inHand && slot.card.cardData.cardType == Cards.TypeOfCard.Num)
        {
            transform.DOScale(cardScaleTo, 0.15f).SetEase(Ease.OutBack);
        }
        else if(inHand)
        {
            transform.DOScale(handScaleTo, 0.15f).SetEase(Ease.OutBack);
        }
        
    }

    public async void GetDrawn()
    {
        inHand = true;
        // Moving the card to last sibling first makes the index read below the highest in its
        // parent, so the drawn card sorts above the others.
        transform.SetAsLastSibling();
        transform.DOScale(1.35f, 0.1f);
        tiltParent.DOLocalRotate(new Vector3(-10, 0, 0), 0.25f); // 10 degree downward tilt
        cardSprite.ChangeSortingOrder(transform.GetSiblingIndex() + 10);
        sortingIndex = transform.GetSiblingIndex() + 10;
        TurnOffShadow();

        // Only the player's own cards are turned face up when drawn.
        if (isPlayer)
        {
            FlipCard();
        }
            
    }
    
    private void Update()
    {
        if (!initialized || slot == null) return;
        
        Positioning();
        FollowSlot();
        FollowRotation();
        CardTilt();
    }

    private void Positioning()
    {
        // The curve is sampled at the slot's normalized position times positioningInfluence and
        // scaled by the sibling count; a sample of 0.2 with 6 siblings gives a lift of 1.2.
        curveYOffset = curve.positioning.Evaluate(slot.NormalizedPosition() * curve.positioningInfluence) * slot.SiblingAmount();
        // Hands with fewer than 5 cards get no vertical lift at all.
        curveYOffset = slot.SiblingAmount() < 5 ? 0 : curveYOffset;
        // This offset is not scaled here; CardTilt multiplies it by rotationInfluence times the
        // sibling count.
        curveRotationOffset = curve.rotation.Evaluate(slot.NormalizedPosition());
    }

    private void FollowSlot()
    {
        // The curve lift is dropped while dragging, so a dragged card aims straight at its slot.
        Vector3 verticalOffset = Vector3.up * (slot.IsDragging() ? 0 : curveYOffset);
        // The rate depends on frame time, and followSpeed * deltaTime above 1 is clamped to an
        // instant snap.
        float x = Mathf.Lerp(transform.position.x, slot.transform.position.x, followSpeed * Time.deltaTime);
        float y = Mathf.Lerp(transform.position.y, slot.transform.position.y + verticalOffset.y, followSpeed * Time.deltaTime);
        transform.position = new Vector3(x, y, transform.position.z);
    }

    private void FollowRotation()
    {
        // This is the card's lag behind its slot, which is zero once the card has caught up.
        Vector3 movement = transform.position - slot.transform.position;
        // Smoothed at a fixed rate of 25 per second; Lerp clamps the factor at 1 on long frames.
        movementDelta = Vector3.Lerp(movementDelta, movement, 25 * Time.deltaTime);
        Vector3 movementRotation = movementDelta * rotationAmount;
        rotationDelta = Vector3.Lerp(rotationDelta, movementRotation, rotationSpeed * Time.deltaTime);
        // Only the x part of the smoothed lag drives the z rotation, clamped to ±60 degrees; a lag
        // of 0.5 with rotationAmount 20 settles at 10 degrees.
        transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y, Mathf.Clamp(rotationDelta.x, -60f, 60f));
    }

    private void CardTilt()
    {
        // Hero cards never have their tiltParent rotated.
        if (isChampion) return;
        
        float tiltAmount;
        float tiltCenterX = 0;
        float tiltCenterY = 0;
        if (slot.IsDragging())
        {
            // While dragging, the target equals the current z angle, so tiltZ holds still.
            tiltAmount = tiltParent.eulerAngles.z;
        }
        else
        {
            tiltAmount = curveRotationOffset * (curve.rotationInfluence * slot.SiblingAmount());
        }
        
        
        // With tilt switched off, tiltModifier is 0, which flattens the wobble, so x and y ease
        // back to 0.
        float sinX = Mathf.Sin(Time.time + 1) * tiltModifier;
        float cosY = Mathf.Cos(Time.time + 1) * tiltModifier;

        float tiltX = Mathf.LerpAngle(tiltParent.eulerAngles.x, tiltCenterX + sinX * manualTiltAmount, tiltSpeed * Time.deltaTime);
        float tiltY = Mathf.LerpAngle(tiltParent.eulerAngles.y, tiltCenterY + cosY * manualTiltAmount, tiltSpeed * Time.deltaTime);
        // The z angle eases at half of tiltSpeed.
        float tiltZ = Mathf.LerpAngle(tiltParent.eulerAngles.z, tiltAmount, (tiltSpeed / 2) * Time.deltaTime);

        if(!inHand)
        {
            // Off the hand, x and y wobble, z copies the movement rotation, and tiltZ goes unused.
            tiltParent.eulerAngles = new Vector3(tiltX, tiltY, transform.eulerAngles.z);
        }
        else
        {
            if (slot.IsDragging())
            {
                // When a card in hand is dragged, tiltParent copies the card's own angles, with no
                // wobble and no curve tilt.
                tiltParent.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y, transform.eulerAngles.z);
            }
            else
            {
                // When a card rests in hand, x follows the camera tilt and z eases toward the
                // hand-curve angle.
                tiltParent.eulerAngles = new Vector3(CameraMovement.CameraTiltX(), transform.eulerAngles.y, tiltZ);
            }
        }
    }

    public void TurnCardTiltOn()
    {
        manualTiltAmount = 15f;
        tiltModifier = 0.45f;
    }

    public void TurnCardTiltOff()
    {
        manualTiltAmount = 0f;
        tiltModifier = 0f;
    }

    public void FlipCard()
    {
        cardSprite.Flip();
    }

    public void TurnOnShadow()
    {
        shadow.gameObject.SetActive(true);
    }
    
    public void TurnOffShadow()
    {
        shadow.gameObject.SetActive(false);
    }
    
    public void Slot_GetSelected()
    {
        // Punches down a third of a unit along shakeParent's up axis; the rotation is tagged with
        // id 2 so the deselect handlers can kill it.
        shakeParent.DOPunchPosition(shakeParent.up * -1f / 3f, 0.15f, 10, 1);
        shakeParent.DOPunchRotation(Vector3.forward * 2.5f, 0.15f, 20, 1).SetId(2);
    }
    
    public void Slot_GetDeselected()
    {
        // Passing true completes the tween, snapping it to its end state before the new punches
        // start.
        DOTween.Kill(2, true); // stop the punch rotate 
        // A slot whose name contains "Enemy" punches upward instead of down.
        Vector2 point = slot.name.Contains("Enemy") ? shakeParent.up * 1f / 3f : shakeParent.up * -1f / 3f;
        shakeParent.DOPunchPosition(point, 0.15f, 10, 1);
        // This punch rotation has no id, so DOTween.Kill(2) does not stop it.
        shakeParent.DOPunchRotation(Vector3.forward * 2.5f, 0.15f, 20, 1);
    }

    private void Slot_OnSelectHeroCard(Slot slot)
    {
        Debug.Log("select hero card", this.gameObject);
        shakeParent.DOPunchPosition(shakeParent.up * 1f / 3f, 0.15f, 10, 1);
        shakeParent.DOPunchRotation(Vector3.forward * 2.5f, 0.15f, 20, 1).SetId(2);
    }
    
    private void Slot_OnDeselectHeroCard(Slot slot)
    {
        Debug.Log("deselect hero card", this.gameObject);
        DOTween.Kill(2, true);
    }

    private void Drag(Slot slot)
    {
        // This runs on every drag event, keeping the card last and at sorting order 50 for the
        // whole drag.
        transform.SetAsLastSibling();
        cardSprite.ChangeSortingOrder(50);
    }

    private void BeginDrag(Slot slot)
    {
        TurnOnShadow();
        ChangeShadowOffset(true);
    }
    
    private void EndDrag(Slot slot)
    {
        TurnOffShadow();
        ChangeShadowOffset(false);
        // Moves the slot's parent to second-to-last among its siblings (index 3 of 5 children),
        // makes this visual last, and then has the player hand recompute its indices.
        slot.parent.SetSiblingIndex(slot.parent.parent.childCount - 2);
        transform.SetAsLastSibling();
        CardHolderManager.Instance.playerHand.UpdateIndex();
    }
    
    private void Slot_OnGetDroppedToNewSlot(Slot slot)
    {
        // A card dropped into a new slot moves to first sibling among the visuals and loses its
        // shadow.
        transform.SetAsFirstSibling();
        TurnOffShadow();
    }

    public void ChangeFollowSpeed(int amount)
    {
        // The int argument replaces the float setting, which FollowSlot reads on the next frame.
        followSpeed = amount;
    }

    public void ChangeRotationAmount(int amount)
    {
        rotationAmount = amount;
    }
    
    public void ChangeState(bool hand)
    {
        // Decides which scales PointerDown and PointerUp use and which branch CardTilt takes.
        inHand = hand;
    }

    public void SetAsLastSibling()
    {
        transform.SetAsLastSibling();
    }

    public void ChangeOverrideSorting(bool overrideSorting)
    {
    }

    public CardSprite CardSprite()
    {
        return cardSprite;
    }

    public Transform TiltParent()
    {
        return tiltParent;
    }

    public Transform ShakeParent()
    {
        return shakeParent;
    }
}

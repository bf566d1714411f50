/*
 * Makes a card in the UI draggable, plays it onto a field holder when it is dropped on the deal
 * area, and animates its draws, plays and returns to hand. Awake caches components and Initialize
 * then resizes the wrapper, subscribes to hand or network events and spawns the CardVisual. A drag
 * sets isDragging, Update moves the card toward the pointer each frame, and OnEndDrag checks the
 * drop target, the holder, the turn phase and playability before either Reset or
 * GetDroppedToNewParent_Client. When a Nakama session exists, the client path sends the play to
 * the server, and matching opponent cards replay it through NakamaServer_OnPlaceCard. SlotTest
 * repeats the drag movement with a reduced drop path.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
using EditorAttributes;
using UnityEngine.Events;
using Cards;
using System.Collections;

/// <summary>
/// Order 1 makes Awake, Start and Update run after scripts left at the default order 0.
/// </summary>
[DefaultExecutionOrder(1)]
public class Slot : MonoBehaviour, IDragHandler, IEndDragHandler, IBeginDragHandler, IPointerDownHandler, IPointerUpHandler
{

    [Header("Card Logic & Visual Scripts")]
    public CardVisual cardVisual;
    public Card card;

    /// <summary>
    /// When true, the card cannot be dragged, and it is the only kind of card
    /// Select_Or_Deselect_HeroCard will toggle.
    /// </summary>
    [SerializeField] private bool isChampion;
    public bool isPlayer;

    private Image image;
    [HideInInspector] public RectTransform rectTransform;
    /// <summary>
    /// The wrapper RectTransform this slot sits in; it is what moves between hand, temp holder and
    /// field, while rectTransform is only the slot's offset inside it.
    /// </summary>
    [HideInInspector] public RectTransform parent;

    /// <summary>
    /// Set by hero selection and by GetSelected, and read back through GetCombatState.
    /// </summary>
    [SerializeField] private bool selected;
    private bool isDragging;

    [HideInInspector] public UnityEvent<Slot> OnSelectHeroCard;
    [HideInInspector] public UnityEvent<Slot> OnDragEvent;
    [HideInInspector] public UnityEvent<Slot> OnEndDragEvent;
    [HideInInspector] public UnityEvent<Slot> OnBeginDragEvent;
    [HideInInspector] public UnityEvent<Slot> OnChangeParent;
    [HideInInspector] public UnityEvent<Slot> OnDeselectHeroCard;
    [HideInInspector] public UnityEvent<Slot> OnPointerDownEvent;
    [HideInInspector] public UnityEvent<Slot> OnPointerUpEvent;

    private float pointerDownTime;
    private float pointerUpTime;
    /// <summary>
    /// Caps drag speed at 350 world units per second.
    /// </summary>
    private readonly float mainVelocity = 350;
    [HideInInspector] public bool wasDragged;
    public bool canClick = true;

    public Camera cardCamera;

    public bool GetCombatState() { return selected; }
    #region Initialize

    void Awake()
    {
        image = GetComponent<Image>();
        rectTransform = GetComponent<RectTransform>();
        // Requires a parent object; InitTransform and every reparenting move later act on this
        // cached wrapper.
        parent = transform.parent.GetComponent<RectTransform>();
        card = GetComponent<Card>();
    }

    private void Start()
    {
        // Finds the camera by object name; Update uses it during drags, so this throws if no
        // "Card_Camera" exists.
        cardCamera = GameObject.Find("Card_Camera").GetComponent<Camera>();
    }

    /// <summary>
    /// Must run after Awake because InitTransform uses the cached parent wrapper.
    /// </summary>
    public void Initialize()
    {
        card = GetComponent<Card>();
        InitTransform();
        InitEvents();
        InitCardVisual();
    }

    private void InitTransform()
    {
        // Gives the wrapper a 142x180 size with centred anchors and pivot, so later DOAnchorPos
        // targets are measured from the holder's centre.
        parent.sizeDelta = new Vector2(142, 180);
        parent.localScale = Vector3.one;
        parent.anchorMax = Vector2.one / 2;
        parent.anchorMin = Vector2.one / 2;
        parent.pivot = Vector2.one / 2;
    }

    private void InitEvents()
    {
        // When a Nakama session exists, opponent cards listen for mirrored plays and return here;
        // the local player's cards, like every card offline, subscribe to the hand's drag events.
        if (NakamaServer.Instance != null && !card.cardData.isPlayer)
        {
            GameManager.Instance.playerCardManager.OnOpponentPlayCard += NakamaServer_OnPlaceCard;
            return;
        }

        CardHolderManager.Instance.playerHand.OnDragCard += PlayerHand_OnDragCard;
        CardHolderManager.Instance.playerHand.OnNoLongerDragCard += PlayerHand_OnNoLongerDragCard;
    }

    private void InitCardVisual()
    {
        // The field now refers to the spawned clone under the card holder rather than to the
        // prefab.
        cardVisual = Instantiate(cardVisual, CardHolderManager.Instance.playerCardManager.cardHolder);
        cardVisual.transform.position = transform.position;
        cardVisual.Initialize(this);
    }
    #endregion

    public void GetDrawn()
    {
        // Lifts the wrapper two levels out of its current container so it can slide freely before
        // being placed in a hand.
        parent.SetParent(parent.parent.parent);
        isPlayer = card.GetCardData().isPlayer;
        // Player cards slide to 228 units below centre and opponent cards to 228 above it.
        var yPos = isPlayer ? -228 : 228;

        cardVisual.CardSprite().ChangeSortingOrder(30);
        cardVisual.transform.DOScale(1.35f, 0.1f);
        parent.DOAnchorPos(new Vector2(0, yPos), 0.5f).SetEase(Ease.OutExpo).OnComplete(() =>
        {
            parent.SetParent(isPlayer ? CardHolderManager.Instance.playerHand.transform : CardHolderManager.Instance.opponentHand.transform);
            if (isPlayer)
            {
                // transform.parent.parent is now the hand, so with 6 children the wrapper takes
                // index 4 and the last child stays last.
                parent.SetSiblingIndex(transform.parent.parent.childCount - 2);
            }
            else
            {
                parent.SetAsLastSibling();
            }

            cardVisual.GetDrawn();
            if (card.cardData.isPlayer)
            {
                // Only the player's hand is re-laid out after a draw.
                CardHolderManager.Instance.playerHand.UpdateSize();
            }
        });
    }

    #region EventHandling
    private void PlayerHand_OnDragCard(object sender, System.EventArgs eventArgs) //disables raycast on the cards that are not being dragged
    {
        // The dragged card keeps its own raycast state, which OnBeginDrag already turned off.
        if (isDragging) { return; }
        image.raycastTarget = false;
    }
    private void PlayerHand_OnNoLongerDragCard(object sender, System.EventArgs eventArgs)
    {
        image.raycastTarget = true;
    }
    #endregion
    #region Mouse_Dragging

    private void Update()
    {
        if (isDragging)
        {
            // Calculate straight path towards the target    
            var targetPosition = (Vector2)cardCamera.ScreenToWorldPoint(Input.mousePosition);
            var directionToTarget = (targetPosition - (Vector2)transform.position).normalized;
            // Speed is min(350, distance/deltaTime), so the card never overshoots. For example,
            // with distance 2 and deltaTime 0.02, the speed is 100 and the step is exactly 2. With
            // distance 20, 1000 is capped to 350 and the step is 7.
            var velocity = directionToTarget * Mathf.Min(mainVelocity, Vector2.Distance(transform.position, targetPosition) / Time.deltaTime);

            transform.Translate(velocity * Time.deltaTime);
        }
    }

    private void ClampPosition()
    {
        var mainCamera = Camera.main;
        var maxScreenPos = mainCamera.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, mainCamera.transform.position.z));
        var targetPosition = transform.position;
    }
    #endregion

    #region IHandlers
    public void OnBeginDrag(PointerEventData eventData)
    {
        // Only player cards that are in hand and are not champions start a drag; otherwise
        // isDragging stays false and Update never moves them.
        if (!isPlayer || !cardVisual.inHand || isChampion) { return; }
        wasDragged = true;
        OnBeginDragEvent.Invoke(this);

        isDragging = true;
        transform.SetAsLastSibling(); //to make sure one card is in front off all the others while dragging
        // With its own raycast off, the drop raycast in OnEndDrag reports what lies under the
        // card, such as Card_Deal_Section.
        image.raycastTarget = false;

        //CardHolders
        CardHolderManager.Instance.playerHand.DragCard();
    }
    public void OnDrag(PointerEventData eventData)
    {
        // Champions never raise OnDragEvent.
        if (isChampion) { return; }
        OnDragEvent.Invoke(this);
    }
    public void OnEndDrag(PointerEventData eventData)
    {
        // A card no longer in hand began no drag, so it is not played again.
        if (!isPlayer || !cardVisual.inHand) { return; }
        // wasDragged is cleared even for champions, before their early return.
        wasDragged = false;
        if (isChampion) { return; }
        isDragging = false;
        image.raycastTarget = true;
        CardHolderManager.Instance.playerHand.NoLongerDragCard();

        OnEndDragEvent.Invoke(this);
        // The drop target is recognised by object name; the null-conditional makes a drop over
        // nothing fall through to Reset.
        if (eventData.pointerCurrentRaycast.gameObject?.name == "Card_Deal_Section")
        {
            CardHolder newParent;

            // Spells go to the spell holder and every other card type to the number holder.
            newParent = card.GetCardData().cardType == TypeOfCard.Spell ? CardHolderManager.Instance.playerSpellCardHolder : CardHolderManager.Instance.playerNumberCardHolder;

            var rightPhase = TurnManager.Instance.IsRightPhaseToPlayThisCard(card.cardData);
            // A full holder or the wrong phase sends the card back through Reset.
            if (!newParent.IsAvailable() || !rightPhase)
            {
                Reset();
                return;
            }
            GetDroppedToNewParent_Client(newParent);
            return;
        }

        Reset();
    }

    /// <summary>
    /// Checks playability, runs the card's drop effect with true, adds it to the holder, sends it
    /// to the server when a session exists, notifies the card manager, then runs the placement
    /// animation.
    /// </summary>
    private void GetDroppedToNewParent_Client(CardHolder newParent)
    {
        if (!card.CardIsPlayable())
        {
            Reset();
            return;
        }
        card.ExecuteWhenGetDropped(true);
        newParent.AddCard(card);
        if (NakamaServer.Instance != null)
        {
            // parentName must be set before the RPC, because the receiving side finds its own
            // holder from this name.
            card.GetCardData().parentName = newParent.name;
            NakamaServer.Instance.ServerRPC_PlaceCard(card.cardData);
        }

        GameManager.Instance.playerCardManager.CardManager_OnPlayCard();

        StartCoroutine(IDroppedToNewParent());


        // Timeline: scale to 2 and centre in the temp holder, wait 0.5s and re-lay out the hand,
        // wait 1s, move into the holder and scale back, then raise OnChangeParent 0.4s later,
        // about 1.9s in total.
        IEnumerator IDroppedToNewParent()
        {
            cardVisual.ChangeState(false);
            cardVisual.ChangeOverrideSorting(true);

            cardVisual.transform.DOScale(2f, .25f).SetEase(Ease.OutBack); //scale up
            cardVisual.ChangeRotationAmount(20);

            parent.SetParent(CardHolderManager.Instance.playerCardManager.tempHolder.transform);
            // Centring the anchors without moving lets the DOAnchorPos to zero below slide the
            // card to the temp holder's centre.
            AnchorModifier.SetAnchorsWithoutMoving(parent, Vector2.one / 2, Vector2.one / 2);

            parent.DOAnchorPos(Vector2.zero, .025f).SetEase(Ease.OutBack);
            rectTransform.DOAnchorPos(Vector2.zero, .025f).SetEase(Ease.OutBack);
            cardVisual.CardSprite().HideGlow();

            yield return new WaitForSeconds(.5f);

            // The hand closes the gap only after the card has visibly left it.
            CardHolderManager.Instance.playerHand.UpdateCardHandling();

            yield return new WaitForSeconds(1f); //wait before moving to field

            cardVisual.CardSprite().transform.DOScale(1f, .15f).SetEase(Ease.InBack); //scale down

            parent.SetParent(newParent.transform);
            cardVisual.TiltParent().DOLocalRotate(Vector3.zero, .25f); //rotate back
            cardVisual.transform.DOScale(1f, .15f).SetEase(Ease.OutBack);
            cardVisual.ChangeOverrideSorting(false);

            yield return new WaitForSeconds(.4f);
            OnChangeParent?.Invoke(this);
            yield return null;
        }
    }

    /// <summary>
    /// StartCoroutine runs the coroutine up to its first yield at once, so the visual changes begin
    /// before ExecuteWhenGetDropped(false) and AddCard run.
    /// </summary>
    public void GetDroppedToNewParent_Server(CardHolder newParent)
    {
        StartCoroutine(IDroppedToNewParent());
        card.ExecuteWhenGetDropped(false);
        newParent.AddCard(card);

        IEnumerator IDroppedToNewParent()
        {
            cardVisual.ChangeState(false);
            cardVisual.ChangeOverrideSorting(true);
            //place card on field
            cardVisual.transform.DOScale(2f, .25f).SetEase(Ease.OutBack); //scale up
            cardVisual.ChangeRotationAmount(20);

            parent.SetParent(CardHolderManager.Instance.playerCardManager.tempHolder.transform);
            AnchorModifier.SetAnchorsWithoutMoving(parent, Vector2.one / 2, Vector2.one / 2);

            parent.DOAnchorPos(Vector2.zero, .025f).SetEase(Ease.OutBack);
            rectTransform.DOAnchorPos(Vector2.zero, .025f).SetEase(Ease.OutBack);
            cardVisual.CardSprite().HideGlow();

            yield return new WaitForSeconds(.15f);

            // The flip at 0.15s reveals the opponent's card while it is enlarged.
            cardVisual.CardSprite().FlipWhenPlayed(card);

            yield return new WaitForSeconds(.85f); //wait before moving to field
            // Together with the wait above, 1.35s passes after the flip, so the card reaches the
            // holder about 1.5s after the start.
            yield return new WaitForSeconds(.5f); //wait before moving to field

            cardVisual.CardSprite().transform.DOScale(1f, .15f).SetEase(Ease.InBack); //scale down

            parent.SetParent(newParent.transform);
            cardVisual.TiltParent().DOLocalRotate(Vector3.zero, .25f); //rotate back
            cardVisual.transform.DOScale(1f, .15f).SetEase(Ease.OutBack);
            cardVisual.ChangeOverrideSorting(false);


            yield return new WaitForSeconds(.4f);

            OnChangeParent?.Invoke(this);
        }
    }
    #endregion

    /// <summary>
    /// A toggle gated by canClick and isChampion: selecting raises the card 35 units and registers
    /// it with CombatManager, while deselecting snaps it back to zero and clears the registration.
    /// </summary>
    public void Select_Or_Deselect_HeroCard()
    {
        if (!canClick) { return; }
        if (!isChampion) { return; }
        if (!selected)
        {
            Debug.Log("slot select", gameObject);
            selected = true;
            transform.localPosition += Vector3.up * 35;
            OnSelectHeroCard.Invoke(this);

            CombatManager.Instance.SetPlayerHeroCard(card);
        }
        else
        {
            Debug.Log("slot deselect", gameObject);
            selected = false;
            transform.localPosition = Vector3.zero;
            CombatManager.Instance.SetPlayerHeroCard(null);
        }
    }

    //CombatManager enemy cards
    public void GetSelected(bool isPlayer)
    {
        // Repeated calls do nothing while selected; the offset is 35 units along the visual's up
        // axis, positive for the player and negative for the opponent.
        if (selected) { return; }
        selected = true;
        cardVisual.Slot_GetSelected();
        if (isPlayer) { transform.localPosition += cardVisual.transform.up * 35; }
        else { transform.localPosition += cardVisual.transform.up * -35; }
    }

    public void GetDeselected()
    {
        // Has no guard, so it also resets a card that was never selected.
        selected = false;
        cardVisual.Slot_GetDeselected();
        transform.localPosition = Vector3.zero;
    }

    #region NakamaServerEvents

    private void NakamaServer_OnPlaceCard(CardData cardData)
    {
        // Hero cards are ignored, and only the card whose id matches the played data reacts.
        if (card.cardData.cardType == TypeOfCard.Hero) { return; }
        if (card.cardData.id != cardData.id) { return; }
        if (NakamaServer.Instance != null)
        {
            // Cards whose userID equals the playerName of the first entry in the server's player
            // list are skipped.
            if (card.GetCardData().userID == NakamaServer.Instance.playerList.players[0].playerName)
            {
                return;
            }
        }

        // Maps the sender's holder name to the local mirror holder, so a parentName
        // "Player_Holder" becomes "Enemy_Holder"; GameObject.Find throws through GetComponent if
        // no such object exists.
        var newParent = GameObject.Find(cardData.parentName.Replace("Player", "Enemy")).GetComponent<CardHolder>();

        GetDroppedToNewParent_Server(newParent);

        // Unsubscribing after handling means each opponent card reacts to at most one play.
        GameManager.Instance.playerCardManager.OnOpponentPlayCard -= NakamaServer_OnPlaceCard;
    }
    #endregion

    public int SiblingAmount()
    {
        // Returns 0 unless the wrapper is tagged Slot; otherwise it returns the wrapper's sibling
        // count minus one.
        if (!transform.parent.CompareTag("Slot")) { return 0; }
        return transform.parent.parent.childCount - 1;
    }

    public bool IsDragging() { return isDragging; }

    public float NormalizedPosition()
    {
        var currentvalue = transform.parent.GetSiblingIndex();
        if (transform.parent.parent.CompareTag("Slot"))
        {
            float stopValue = transform.parent.parent.childCount - 1;
            // Maps the wrapper's index onto 0..1; for example, with 5 wrappers, index 2 gives 2/4
            // = 0.5.
            return ExtensionMethods.Remap(currentvalue, 0, stopValue, 0, 1);
        }

        return 0;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        OnPointerDownEvent?.Invoke(this);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        OnPointerUpEvent?.Invoke(this);
    }
    /// <summary>
    /// Slides the slot back to its wrapper's centre in 0.15s and re-raises OnEndDragEvent;
    /// OnEndDrag has already raised it once before calling this.
    /// </summary>
    private void Reset()
    {
        Debug.Log("reset");
        rectTransform.DOAnchorPos(Vector2.zero, 0.15f).SetEase(Ease.OutBack);
        OnEndDragEvent.Invoke(this);
        // Only inside a hand does the wrapper return to the second-to-last index that GetDrawn
        // also uses.
        if (transform.parent.parent.name.Contains("Hand"))
        {
            transform.parent.SetSiblingIndex(transform.parent.parent.childCount - 2);
        }
    }

    /// <summary>
    /// Puts the wrapper back into the player's hand and marks the visual as in hand, so OnBeginDrag
    /// accepts it again; the visual is scaled to 1.35 and drawn above its siblings.
    /// </summary>
    public void ResetToHand()
    {
        parent.SetParent(CardHolderManager.Instance.playerHand.transform);
        parent.SetSiblingIndex(CardHolderManager.Instance.playerHand.transform.childCount - 2);
        cardVisual.inHand = true;

        cardVisual.transform.DOScale(1.35f, .25f).SetEase(Ease.OutBack);
        cardVisual.transform.SetAsLastSibling();
        cardVisual.CardSprite().transform.DOLocalMove(Vector3.zero, .25f).SetEase(Ease.OutExpo);
    }
    /// <summary>
    /// Mirrors ResetToHand for the opponent's hand.
    /// </summary>
    public void ResetToHand_FromServer()
    {
        parent.SetParent(CardHolderManager.Instance.opponentHand.transform);
        parent.SetSiblingIndex(CardHolderManager.Instance.opponentHand.transform.childCount - 2);
        cardVisual.inHand = true;

        cardVisual.transform.DOScale(1.35f, .25f).SetEase(Ease.OutBack);
        cardVisual.transform.SetAsLastSibling();
        cardVisual.CardSprite().transform.DOLocalMove(Vector3.zero, .25f).SetEase(Ease.OutExpo);
    }
}

/// <summary>
/// Drag-only variant driven by CardVisualTest; it reads the player and hero state from cardData
/// rather than from fields and does not toggle raycasts.
/// </summary>
public class SlotTest : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler
{
    public CardVisualTest cardVisual;
    public Card card;
    public bool isDragging;

    [HideInInspector] public UnityEvent<SlotTest> OnSelectHeroCard;
    [HideInInspector] public UnityEvent<SlotTest> OnDragEvent;
    [HideInInspector] public UnityEvent<SlotTest> OnEndDragEvent;
    [HideInInspector] public UnityEvent<SlotTest> OnBeginDragEvent;
    [HideInInspector] public UnityEvent<SlotTest> OnChangeParent;
    [HideInInspector] public UnityEvent<SlotTest> OnDeselectHeroCard;
    [HideInInspector] public UnityEvent<SlotTest> OnPointerDownEvent;
    [HideInInspector] public UnityEvent<SlotTest> OnPointerUpEvent;

    private Camera cardCamera;
    private readonly float mainVelocity = 350;
    [HideInInspector] public bool wasDragged;


    void Start()
    {
        // Update depends on this camera lookup, just as it does in Slot.
        cardCamera = GameObject.Find("Card_Camera").GetComponent<Camera>();
    }
    private void Update()
    {
        if (isDragging)
        {
            // Calculate straight path towards the target    
            var targetPosition = (Vector2)cardCamera.ScreenToWorldPoint(Input.mousePosition);
            var directionToTarget = (targetPosition - (Vector2)transform.position).normalized;
            var velocity = directionToTarget * Mathf.Min(mainVelocity, Vector2.Distance(transform.position, targetPosition) / Time.deltaTime);

            transform.Translate(velocity * Time.deltaTime);
        }
    }
    public void OnBeginDrag(PointerEventData eventData)
    {
        // Hero cards, opponent cards and cards that are not in hand never start a drag.
        if (!card.cardData.isPlayer || !cardVisual.inHand || card.cardData.cardType == TypeOfCard.Hero) { return; }
        wasDragged = true;
        OnBeginDragEvent.Invoke(this);

        isDragging = true;
        transform.SetAsLastSibling(); //to make sure one card is in front off all the others while dragging

        //CardHolders
        CardHolderManager.Instance.playerHand.DragCard();
    }
    public void OnDrag(PointerEventData eventData)
    {
        if (card.cardData.cardType == TypeOfCard.Hero) { return; }
        OnDragEvent.Invoke(this);
    }
    public void OnEndDrag(PointerEventData eventData)
    {
        // Unlike Slot, this check does not require the card to be in hand.
        if (!card.cardData.isPlayer || card.cardData.cardType == TypeOfCard.Hero) { return; }
        wasDragged = false;
        isDragging = false;
        CardHolderManager.Instance.playerHand.NoLongerDragCard();

        OnEndDragEvent.Invoke(this);
        if (eventData.pointerCurrentRaycast.gameObject?.name == "Card_Deal_Section")
        {
            CardHolder newParent;

            // Holder choice and the phase check match Slot.OnEndDrag, but no placement or reset
            // follows in this class.
            newParent = card.GetCardData().cardType == TypeOfCard.Spell ? CardHolderManager.Instance.playerSpellCardHolder : CardHolderManager.Instance.playerNumberCardHolder;

            var rightPhase = TurnManager.Instance.IsRightPhaseToPlayThisCard(card.cardData);
            if (newParent.IsAvailable() && rightPhase)
            {
                return;
            }
        }
    }

    #region Getters_Setters
    public float NormalizedPosition()
    {
        var currentvalue = transform.parent.GetSiblingIndex();
        // Same remap as Slot.NormalizedPosition, returning 0 outside a Slot-tagged container.
        if (transform.parent.parent.CompareTag("Slot"))
        {
            float stopValue = transform.parent.parent.childCount - 1;
            return ExtensionMethods.Remap(currentvalue, 0, stopValue, 0, 1);
        }

        return 0;
    }

    public int SiblingAmount()
    {
        // Same count as Slot.SiblingAmount.
        if (!transform.parent.CompareTag("Slot")) { return 0; }
        return transform.parent.parent.childCount - 1;
    }

    public bool IsDragging() { return isDragging; }
    #endregion
}

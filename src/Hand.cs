using System;
using System.Collections;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using EditorAttributes;

/// <summary>
/// Width math throughout subtracts one from the child count, which assumes one child is always
/// present beyond the cards.
/// </summary>
public class Hand : MonoBehaviour
{
    ///// <summary>
    ///// Sets the spread out duration in seconds
    ///// </summary>
    private float spreadOutDuration = 0.15f;
    ///// <summary>
    ///// Sets the shrink in duration in seconds
    ///// </summary>
    private float shrinkInDuration = 0.2f;
    ///// <summary>
    ///// Sets the ease of the spread out animation
    ///// </summary>
    private Ease pointerEnterEase = Ease.OutExpo;
    ///// <summary>
    ///// Sets the ease of the shrink in animation
    ///// </summary>
    private Ease pointerExitEase = Ease.InExpo;
    [Header("Private Variables")]
    /// <summary>
    /// Holds the rect transform class
    /// </summary>
    private RectTransform rectTransform;
    [SerializeField] private Image spreadShrinkButton;
    /// <summary>
    /// Width per card when spread out; the shrunk layout uses a fixed 100 per card instead.
    /// </summary>
    public float sizeXMult = 140;
    public float spreadOutY;
    public float shrinkInY;
    [Header("Public Variables")]
    public bool isPlayer;
    /// <summary>
    /// If true then the hand is is spread out
    /// Otherwise, false if the hand is not spread out
    /// </summary>
    public bool isSpreadOut;
    /// <summary>
    /// Holds the hand reset section class
    /// </summary>
    private HandResetSection handResetSection;
    /// <summary>
    /// Shows an inspector button that calls SetDiscardingMode for testing in the editor.
    /// </summary>
    [ButtonField("SetDiscardingMode", "", 18f)]
    [SerializeField] private EditorAttributes.Void setDiscardingModeButton;

    private void Awake()
    {
        // Gets the rect transform component
        rectTransform = GetComponent<RectTransform>();
        // Sets an initial value for the hand positions
        rectTransform.anchoredPosition = isPlayer ? new Vector2(0, -150) : new Vector2(0, 150);
        // Finds the hand reset section
        handResetSection = GameObject.Find("Hand_Reset_Section").GetComponent<HandResetSection>();
    }

    /// <summary>
    /// Spreads out all cards to shown off the full artwork of each card to the player
    /// </summary>
    public void SpreadOutCards()
    {
        // Checks first if this is the player's hand
        if (!isPlayer) return;
        // Sets the is spread out to true
        isSpreadOut = true;
        // Temporarily disables the button in order for the button animation to run
        StartCoroutine(DisableTemporarilyButtonFunctionInteractions());
        // Shows off the hand reset section
        handResetSection.OnHandSpread();
        // Increases the size of the hand rect transform
        rectTransform.DOSizeDelta(new Vector2((transform.childCount - 1) * sizeXMult, 270), spreadOutDuration).SetEase(pointerEnterEase);
        // Raising the hand to y -50 keeps the taller spread cards on screen; ShrinkInCards moves
        // it back down.
        rectTransform.DOAnchorPos(new Vector2(0, -50), spreadOutDuration).SetEase(pointerEnterEase);
    }

    /// <summary>
    /// Shrinks in the cards together within the mask of the hand transform
    /// </summary>
    public void ShrinkInCards()
    {
        // If the player is not the one with its cards out
        // Or the player is discarding their cards to different players
        // Then do not shrink in all the cards
        if (!isPlayer || IsDiscarding()) return;
        // Sets the is spread out to false
        isSpreadOut = false;
        // Re-enables the button once the button animation has run
        StartCoroutine(EnableTemporarilyButtonFunctionInteractions());
        // Hides the hand reset button since the player has chosen to unspread their cards
        handResetSection.OnHandReset();
        // With one reserved child, 5 or more cards sit lower, e.g. 4 cards anchor at -110 and 6
        // cards at -160; ShrinkInCards and UpdateCardHandling must use the same rule or the hand
        // jumps.
        shrinkInY = transform.childCount - 1 < 5 ? -110 : -160; // adjust based on card amount
        // Decreases the size of the hand rect transform
        rectTransform.DOSizeDelta(new Vector2(100 * (transform.childCount - 1), 270), shrinkInDuration).SetEase(pointerExitEase);
        rectTransform.DOAnchorPos(new Vector2(0, shrinkInY), shrinkInDuration).SetEase(pointerExitEase);
    }

    private bool IsDiscarding()
    {
        // Depends on DiscardManager.Instance existing whenever the hand shrinks or a card is
        // dragged.
        return DiscardManager.Instance.isDiscarding;
    }

    public async void SetDiscardingMode()
    {
        // Runs after an 860 ms wait, and because the method is async void nothing awaits it and an
        // exception here is not returned to the caller.
        await Task.Delay(860);

        StartCoroutine(DisableTemporarilyButtonFunctionInteractions());
        

        handResetSection.OnHandSpread();
        
        // Increases the size of the hand rect transform
        rectTransform.DOSizeDelta(new Vector2(transform.childCount * 125, 270), spreadOutDuration).SetEase(pointerEnterEase);
        rectTransform.DOAnchorPos(new Vector2(0, 10), spreadOutDuration).SetEase(pointerEnterEase);
    }

    /// <summary>
    /// A special function called when a player has successfully added a card to discard to the discard manager
    ///  Instead of moving the card to the hand mask 
    ///  we just update values of the hand since the player has temporarily moved that card from the hand hierarchy to the discard piles manager hierarchy
    /// </summary>
    public void UpdateCardHandling()
    {
        // Only the vertical anchor is refreshed here; the width is left to UpdateSize.
        shrinkInY = transform.childCount - 1 < 5 ? -110 : -160;


        rectTransform.DOAnchorPos(new Vector2(0, shrinkInY), shrinkInDuration).SetEase(pointerExitEase);
    }

    /// <summary>
    /// Updates the size of the hand
    /// </summary>
    public void UpdateSize()
    {
        // Will update the rect transform's sizeDelta size every time the child count changes
        if (isSpreadOut) rectTransform.DOSizeDelta(new Vector2((transform.childCount - 1) * sizeXMult, 270), spreadOutDuration).SetEase(pointerEnterEase);
        else rectTransform.DOSizeDelta(new Vector2((transform.childCount - 1) * 100, 270), spreadOutDuration).SetEase(pointerEnterEase);
    }

    /// <summary>
    /// Updates the current index and sorting order of the cards
    /// </summary>
    public void UpdateIndex()
    {
        // Fires an event that will update the sorting order for every card
        // Needed for if the player removes a card
        // Otherwise, if we do not update the sibling index the cards might overlap each other
        OnChangeCardVisualSortingOrder?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Event that is triggered when this hand will update the sorting order for every card
    /// </summary>
    public event EventHandler OnChangeCardVisualSortingOrder;

    /// <summary>
    /// Calls the OnDragCard event within this class
    /// </summary>
    public void DragCard()
    {
        // Listeners are notified before the hand shrinks, and the shrink is skipped while
        // discarding or for a non-player hand.
        OnDragCard?.Invoke(this, EventArgs.Empty);
        // Lastly, shrink in cards
        ShrinkInCards();
    }

    /// <summary>
    /// Calls the OnNoLongerDragCard event within this class
    /// </summary>
    public void NoLongerDragCard()
    {
        OnNoLongerDragCard?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Turns off the spread or shrink button's raycast target after its animation has run
    /// </summary>
    private IEnumerator DisableTemporarilyButtonFunctionInteractions()
    {
        // The 0.3 second wait is longer than both tween durations (0.15 and 0.2), so the raycast
        // change lands only after the animation ends.
        yield return new WaitForSeconds(0.3f);
        // The disable and enable coroutines are not stopped when the other starts, so quick
        // toggles can finish in either order and leave the last one run deciding the button state.
        spreadShrinkButton.raycastTarget = false;
    }

    /// <summary>
    /// Turns the spread or shrink button's raycast target back on after its animation has run
    /// </summary>
    private IEnumerator EnableTemporarilyButtonFunctionInteractions()
    {
        yield return new WaitForSeconds(0.3f);
        spreadShrinkButton.raycastTarget = true;
    }

    /// <summary>
    /// Called whenever a card starts being dragged
    /// </summary>
    public event EventHandler OnDragCard;

    /// <summary>
    /// Called whenever a card has been let go after being dragged
    /// </summary>
    public event EventHandler OnNoLongerDragCard;
}

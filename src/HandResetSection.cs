/*
 * Toggles whether this object's Image catches raycasts: it is off after Awake and after a hand
 * reset, and on while the hand is spread.
 */
using UnityEngine;
using UnityEngine.UI;
public class HandResetSection : MonoBehaviour
{
    private Hand playerHand;
    private Image image;

    private void Awake()
    {
        image = GetComponent<Image>();
        image.raycastTarget = false;
    }

    private void Start()
    {
        // Finds the hand by its exact object name in Start, so a hand that is renamed or missing
        // throws here.
        playerHand = GameObject.Find("Hand (Player)").GetComponent<Hand>();
        playerHand.OnDragCard += PlayerHand_OnDragCard;
        playerHand.OnNoLongerDragCard += PlayerHand_OnNoLongerDragCard;
    }

    private void PlayerHand_OnDragCard(object sender, System.EventArgs e)
    {
    }
    
    private void PlayerHand_OnNoLongerDragCard(object sender, System.EventArgs e)
    {
    }

    public void OnHandReset()
    {
        image.raycastTarget = false;
    }

    public void OnHandSpread()
    {
        image.raycastTarget = true;
    }
}

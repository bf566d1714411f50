/*
 * Makes a card visual trail its slot every frame. It eases its position toward the slot, adds a
 * curve-based lift and rotation from the slot's place among its siblings, rotates in the direction
 * of movement and wobbles a tilt parent over time. Hero cards skip the tilt. Of the three
 * CurveParameters fields, only curve is read here.
 */
using DG.Tweening;
using EditorAttributes;
using UnityEngine;

[DefaultExecutionOrder(0)]
public class CardVisualTest : MonoBehaviour
{
    public bool inHand;
    
    [Header("Parents, Slots, Visuals")]
    [SerializeField] private bool hide;
    [SerializeField][HideField(nameof(hide))] private SlotTest slot;
    [SerializeField][HideField(nameof(hide))] private CardSprite cardSprite;
    [SerializeField][HideField(nameof(hide))] public Transform shadow;
    [SerializeField][HideField(nameof(hide))] private Transform shakeParent;
    [SerializeField][HideField(nameof(hide))] private Transform tiltParent;

    [Header("Follow, Rotation, Tilt values")]
    [SerializeField] private bool hideValue;
    [SerializeField] [HideField(nameof(hideValue))] private float followSpeed;
    [SerializeField] [HideField(nameof(hideValue))] private float rotationAmount;
    [SerializeField] [HideField(nameof(hideValue))] private float rotationSpeed;
    [SerializeField] [HideField(nameof(hideValue))] private float tiltSpeed;

    [Header("Curve settings")]
    [SerializeField] private CurveParameters playerCurve;
    [SerializeField] private CurveParameters opponentCurve;
    [SerializeField] private CurveParameters curve;
    
    /// <summary>
    /// Together these give an idle wobble of 15 × 0.45 = 6.75 degrees on x and y.
    /// </summary>
    private float manualTiltAmount = 15f;
    private float tiltModifier = 0.45f;
    
    [Header("Private variables for movement (Slot)")]
    private Vector3 movementDelta;
    private Vector3 rotationDelta;
    
    private float curveYOffset;
    private float curveRotationOffset;

    void Update()
    {
        //Evaluate curve values for slots
        Positioning();

        FollowSlot();
        FollowRotation();
        
        CardTilt();
    }
    
    private void Positioning()
    {
        // With 6 siblings, for example, the curve value at the slot's normalized position is
        // scaled by 6. With fewer than 5 siblings the lift is zeroed, so small hands lie flat.
        curveYOffset = curve.positioning.Evaluate(slot.NormalizedPosition() * curve.positioningInfluence) * slot.SiblingAmount();
        curveYOffset = slot.SiblingAmount() < 5 ? 0 : curveYOffset;
        curveRotationOffset = curve.rotation.Evaluate(slot.NormalizedPosition());
    }
    

    void FollowSlot()
    {
        // The curve lift is dropped while dragging, so the card follows the slot's own position.
        Vector3 followOffset = Vector3.up * (slot.IsDragging() ? 0 : curveYOffset);

        // Lerp with speed × deltaTime closes a fraction of the gap each frame, which gives an
        // ease-out; z is never changed.
        float x = Mathf.Lerp(transform.position.x, slot.transform.position.x, followSpeed * Time.deltaTime);
        float y = Mathf.Lerp(transform.position.y, slot.transform.position.y + followOffset.y, followSpeed * Time.deltaTime);

        transform.position = new Vector3(x, y, transform.position.z);
    }

    void FollowRotation()
    {
        // The card's lag behind the slot drives its z-rotation: the x offset times rotationAmount,
        // smoothed twice and clamped to ±60 degrees.
        Vector3 movement = transform.position - slot.transform.position;
        movementDelta = Vector3.Lerp(movementDelta, movement, 25 * Time.deltaTime);

        Vector3 movementRotation = movementDelta * rotationAmount;

        rotationDelta = Vector3.Lerp(rotationDelta, movementRotation, rotationSpeed * Time.deltaTime);
        
        transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y, Mathf.Clamp(rotationDelta.x, -60, 60));
    }
    
    void CardTilt()
    {
        if (slot.card.cardData.cardType == Cards.TypeOfCard.Hero) return;
        
        float curveRotation;
        float offsetRotationX = 0;
        float offsetRotationY = 0;

        
        if (!slot.IsDragging())
        {
            curveRotation = curveRotationOffset * (curve.rotationInfluence * slot.SiblingAmount());
        }
        else
        {
            curveRotation = tiltParent.eulerAngles.z;
        }
        
        
        
        // Sin and cos of the same phase put the x and y wobble a quarter period apart.
        float sinY = Mathf.Sin(Time.time + 1) * tiltModifier;
        float cosY = Mathf.Cos(Time.time + 1) * tiltModifier;
        
        float lerpX = Mathf.LerpAngle(tiltParent.eulerAngles.x, offsetRotationX + sinY * manualTiltAmount, tiltSpeed * Time.deltaTime);
        float lerpY = Mathf.LerpAngle(tiltParent.eulerAngles.y, offsetRotationY + cosY * manualTiltAmount, tiltSpeed * Time.deltaTime);
        // z uses half the tilt speed, so the fan angle settles more slowly than the wobble.
        float lerpZ = Mathf.LerpAngle(tiltParent.eulerAngles.z, curveRotation, tiltSpeed / 2 * Time.deltaTime);

        // Out of hand, the card keeps the wobble with its own z. While dragging, it copies the
        // card's rotation. In hand, it uses the camera's x tilt with the eased curve rotation.
        if (!inHand)
        {
            tiltParent.eulerAngles = new Vector3(lerpX, lerpY, transform.eulerAngles.z);
            return;
        }

        if (slot.IsDragging())
        {
            tiltParent.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y, transform.eulerAngles.z);
            return;
        }
        
        tiltParent.eulerAngles = new Vector3(CameraMovement.CameraTiltX(), transform.eulerAngles.y, lerpZ);//At the end
    }
}

/*
 * Moves the camera's local transform with DOTween between fixed player, opponent and neutral
 * framings, pushes it along z, and shakes it. Awake publishes the instance through the static
 * Instance property. Start eases into the player framing and then stores the transform in a static
 * field, which lets the static CameraTiltX read the tilt without an instance.
 */
using DG.Tweening;
using UnityEngine;

public class CameraMovement : MonoBehaviour
{
    [SerializeField] private float moveDuration;
    public static CameraMovement Instance { get; private set; }
    private static Transform cameraTransform;

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        MoveToPlayerPerspective();

        cameraTransform = transform;
    }

    public void ShakeScreen(float strength, float dur)
    {
        transform.DOShakePosition(dur, strength, 20);
    }

    public void MoveScreenOut()
    {
        // Only z changes here: -0.7 pulls the camera back, and MoveScreenIn returns it to 0. x and
        // y keep their current values.
        transform.DOLocalMove(new Vector3(transform.localPosition.x, transform.localPosition.y, -0.7f), moveDuration)
            .SetEase(Ease.OutExpo);
    }

    public void MoveScreenIn()
    {
        transform.DOLocalMove(new Vector3(transform.localPosition.x, transform.localPosition.y, 0f), moveDuration)
            .SetEase(Ease.OutExpo);
    }

    public static int CameraTiltX()
    {
        // Unity reports Euler angles in the 0–360 range, so the -10 tilt set by the perspective
        // moves reads back as 350 once reached. The cast then truncates it to an int.
        return (int)cameraTransform.localEulerAngles.x;
    }

    public void MoveToPlayerPerspective()
    {
        transform.DOLocalMove(new Vector3(0, -2.2f, 0f), moveDuration)
            .SetEase(Ease.OutExpo);

        transform.DOLocalRotate(new Vector3(-10, 0, 0), moveDuration)
            .SetEase(Ease.OutExpo);
    }

    public void MoveToOpponentPerspective()
    {
        transform.DOLocalMove(new Vector3(0, -1.9f, 0f), moveDuration)
            .SetEase(Ease.OutExpo);

        transform.DOLocalRotate(new Vector3(-10, 0, 0), moveDuration)
            .SetEase(Ease.OutExpo);
    }

    public void MoveToNeutralPerspective()
    {
        // Unlike the other moves, this one snaps at once to z = 3 with no rotation and no tween.
        transform.localPosition = Vector3.forward * 3;
        transform.localEulerAngles = Vector3.zero;
    }
}

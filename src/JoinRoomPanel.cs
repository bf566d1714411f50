/*
 * Controls a join-room popup. Show slides it to anchored Y 0 and fades the backdrop in over 0.15
 * s, Hide slides it to -2000 and fades it out, and AttemptToJoinRoom sends the typed id to the
 * server.
 */
using UnityEngine;
using TMPro;
using DG.Tweening;
using UnityEngine.UI;

public class JoinRoomPanel : MonoBehaviour
{
    [SerializeField] private NakamaServer nakamaServer;
    [SerializeField] private RectTransform popUpRectTransform;
    [SerializeField] private TMP_InputField roomIdInput;

    private Image background;
    
    void Awake()
    {
        background = GetComponent<Image>();
        
        // Starting hidden leaves the backdrop transparent and letting clicks through.
        Hide();
    }

    public void AttemptToJoinRoom()
    {
        nakamaServer.JoinMatch(roomIdInput.text);
    }

    public void Show()
    {
        popUpRectTransform.DOAnchorPosY(0, 0.15f);
        background.raycastTarget = true;
        background.DOFade(200f / 255, 0.15f);
    }

    public void Hide()
    {
        popUpRectTransform.DOAnchorPosY(-2000, 0.15f);
        background.raycastTarget = false;
        background.DOFade(0, 0.15f);
    }
}

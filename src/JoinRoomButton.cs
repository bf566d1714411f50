/*
 * Hooks the Button on the same object so each click asks the server component to join the match
 * whose id is typed in the input field.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class JoinRoomButton : MonoBehaviour
{
    [SerializeField] private NakamaServer nakamaServer;
    [SerializeField] private TMP_InputField roomIdInput;
    
    private Button button;

    private void Awake()
    {
        button = GetComponent<Button>();
        button.onClick.AddListener(Click);
    }

    private void Click()
    {
        nakamaServer.JoinMatch(roomIdInput.text);
    }
}

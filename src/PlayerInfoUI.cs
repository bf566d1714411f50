using Nakama;
using TMPro;
using UnityEngine;

public class PlayerInfoUI : MonoBehaviour
{
    [SerializeField] TextMeshProUGUI playerNameText;
    [SerializeField] TextMeshProUGUI idText;

    /// <summary>
    /// Shows the session's username and user id.
    /// </summary>
    public void Display(ISession iSession)
    {
        playerNameText.text = iSession.Username;
        idText.text = iSession.UserId;
    }
}

/*
 * Shows the Nakama session's username and user ID in two text fields.
 */
using Nakama;
using TMPro;
using UnityEngine;

public class PlayerInfoUI : MonoBehaviour
{
    [SerializeField] TextMeshProUGUI playerNameText;
    [SerializeField] TextMeshProUGUI idText;

    public void Display(ISession session)
    {
        playerNameText.text = session.Username;
        idText.text = session.UserId;
    }
}

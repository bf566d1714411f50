/*
 * Joins a server match with the ID typed into the input field when the button is clicked.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class JoinMatchSection : MonoBehaviour
{
    public TMP_InputField id;
    [SerializeField] Button _button;

    private void Awake()
    {
        _button.onClick.AddListener(EnterRoom);
    }

    void EnterRoom()
    {
        NakamaServer.Instance.JoinMatch(id.text);
    }
}

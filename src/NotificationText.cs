using System;
using TMPro;
using UnityEngine;

/// <summary>
/// Shows one notice at a time for a few seconds; a newer notice replaces the shown one.
/// </summary>
public class NotificationText : MonoBehaviour
{
    public static NotificationText Instance { get; private set; }

    [SerializeField] private TextMeshProUGUI text;
    [SerializeField] private float showTime = 2f;
    private float hideTime;

    private void Awake()
    {
        Instance = this;
    }

    public void ShowNormal(Notification notification)
    {
        text.text = notification.description;
        hideTime = Time.time + showTime;
        Debug.Log("Notice: " + notification.description);
    }

    private void Update()
    {
        if (text.text != "" && Time.time >= hideTime)
            text.text = "";
    }
}

[Serializable]
public class Notification
{
    public string description;
}

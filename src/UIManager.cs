using TMPro;
using UnityEngine;

/// <summary>
/// Shows the game's result once all of one side's heroes are dead.
/// </summary>
public class UIManager : MonoBehaviour
{
    public static UIManager Instance { get; private set; }

    [SerializeField] private TextMeshProUGUI resultText;

    private void Awake()
    {
        Instance = this;
    }

    public void ShowResult(bool win)
    {
        resultText.gameObject.SetActive(true);
        resultText.text = win ? "Chiến thắng" : "Thất bại";
        Debug.Log("Result: " + (win ? "win" : "loss"));
    }
}

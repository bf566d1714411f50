using UnityEngine;
using UnityEngine.UI;

public class TurnIndicator : MonoBehaviour
{
    private Image image;
    
    [SerializeField] private Color32 red;
    [SerializeField] private Color32 black;
    
    void Awake()
    {
        image = GetComponent<Image>();
    }

    /// <summary>
    /// Each frame moves the colour a deltaTime fraction of the way from its current value, so it
    /// fades to red on this player's turn and to black otherwise.
    /// </summary>
    void Update()
    {
        if (TurnManager.Instance.IsMyTurn())
        {
            image.color = Color.Lerp(image.color, red, Time.deltaTime);
        }
        else
        {
            image.color = Color.Lerp(image.color, black, Time.deltaTime);
        }
    }
}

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
    /// Lerp with t = deltaTime moves only a small fraction from the fixed start colour, so the
    /// result stays near black or near red.
    /// </summary>
    void Update()
    {
        if (TurnManager.Instance.IsMyTurn())
        {
            image.color = Color.Lerp(black, red, Time.deltaTime);
        }
        else
        {
            image.color = Color.Lerp(red, black, Time.deltaTime);
        }
    }
}

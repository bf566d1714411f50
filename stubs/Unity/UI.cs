// Stand-in for Unity UI's graphics and button (no drawing): Graphic, Image, Button.
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI;

public class Graphic : Behaviour
{
    [field: SerializeField] public Color color { get; set; } = new Color(1, 1, 1, 1);
    [field: SerializeField] public bool raycastTarget { get; set; } = true;
}

public class Image : Graphic
{
    [field: SerializeField] public Sprite sprite { get; set; }
    [field: SerializeField] public float fillAmount { get; set; } = 1;
}

// Clicks reach onClick only while the button and every CanvasGroup above it are interactable.
public class Button : Behaviour, IPointerClickHandler
{
    [field: SerializeField] public bool interactable { get; set; } = true;
    public UnityEvent onClick = new UnityEvent();

    public void OnPointerClick(PointerEventData eventData)
    {
        if (interactable && isActiveAndEnabled && transform.SelfAndParents().All(t => t.GetComponent<CanvasGroup>()?.interactable != false))
        {
            onClick.Invoke();
        }
    }
}

// Stand-in for UnityEngine.EventSystems: pointer event data and the handler interfaces.
namespace UnityEngine.EventSystems;

public struct RaycastResult
{
    public GameObject gameObject { get; set; }
}

/// <summary>
/// Built with no arguments here, unlike Unity, whose PointerEventData constructor takes the current
/// EventSystem.
/// </summary>
public class PointerEventData
{
    public Vector2 position { get; set; }
    public RaycastResult pointerCurrentRaycast { get; set; }
}

public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }
public interface IPointerEnterHandler { void OnPointerEnter(PointerEventData eventData); }
public interface IPointerExitHandler { void OnPointerExit(PointerEventData eventData); }
public interface IPointerMoveHandler { void OnPointerMove(PointerEventData eventData); }
public interface IBeginDragHandler { void OnBeginDrag(PointerEventData eventData); }
public interface IDragHandler { void OnDrag(PointerEventData eventData); }
public interface IEndDragHandler { void OnEndDrag(PointerEventData eventData); }
public interface IDropHandler { void OnDrop(PointerEventData eventData); }

// Stand-in for the Unity engine's display components (nothing is drawn): Camera, Canvas,
// CanvasGroup, SpriteRenderer.
using System.Linq;

namespace UnityEngine;

public class Camera : Behaviour
{
    // The first active camera tagged MainCamera in a loaded scene.
    public static Camera main => Lifecycle.objects.Where(go => go.CompareTag("MainCamera") && go.InScene)
        .Select(go => go.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.isActiveAndEnabled);

    // Screen and world share one plane here.
    public Vector3 ScreenToWorldPoint(Vector3 position) => position;
}

public class Canvas : Behaviour { }

public class CanvasGroup : Behaviour
{
    [field: SerializeField] public float alpha { get; set; } = 1;
    [field: SerializeField] public bool interactable { get; set; } = true;
    [field: SerializeField] public bool blocksRaycasts { get; set; } = true;
}

public class SpriteRenderer : Behaviour
{
    [field: SerializeField] public Sprite sprite { get; set; }
    [field: SerializeField] public Color color { get; set; } = new(1, 1, 1, 1);
}

// Stand-in for UnityEngine.Rendering's SortingGroup (draw order only, nothing is drawn).
namespace UnityEngine.Rendering;

public class SortingGroup : Behaviour
{
    [field: SerializeField] public int sortingOrder { get; set; }
}

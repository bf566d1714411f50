/*
 * Shows a short-lived popup on a UI canvas. Spawn places it from a serialized position, sets the
 * text, a random image tilt and a colour that depends on which side it belongs to, runs a timed
 * tween sequence and then destroys its own GameObject. Awake must cache the RectTransform before
 * Spawn is called.
 */
using System.Threading.Tasks;
using DG.Tweening;
using EditorAttributes;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AttackPowerPopup : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI text;
    [SerializeField] private Image image;
    private RectTransform rectTransform;

    [ButtonField(nameof(Animate))]
    [SerializeField]
    private Void test;

    private void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
    }

    /// <summary>
    /// This is async void, so callers cannot await it. The popup removes itself about 1.9 seconds
    /// after the call (450 + 450 + 1000 ms of delays).
    /// </summary>
    public async void Spawn(SpawnAttackPowerPopup data)
    {
        SetPosition(data);
        SetText(data);
        SetRandomImageRotation();
        SetImageColor(data.isPlayer);

        await Animate();
        
        Destroy();
    }

    private void SetText(SpawnAttackPowerPopup data)
    {
        text.text = data.text ?? "";
    }

    private void SetPosition(SpawnAttackPowerPopup data)
    {
        rectTransform.anchoredPosition = VectorStringSerializer.DeserializeVector3(data.position);
    }

    private void SetRandomImageRotation()
    {
        float angle = Random.Range(30f, 160f);
        image.transform.eulerAngles = new Vector3(0, 0, angle);
    }

    private void SetImageColor(bool isPlayer)
    {
        image.color = isPlayer ? new Color32(0, 146, 255, 255) : new Color32(253, 73, 64, 255);
    }

    private async Task Animate()
    {
        text.transform.DOScale(1.25f, 0.45f);
        await Task.Delay(450);
        text.DOFade(0, 0.9f);
        // The text fade runs for 0.9 s but only 0.45 s is waited, so the image scale and fade
        // overlap the second half of the text fade.
        await Task.Delay(450);
        image.transform.DOScale(1f, 0.65f);
        image.DOFade(0, 0.9f);
        await Task.Delay(1000);
    }

    public void Destroy()
    {
        Destroy(this.gameObject);
    }
    
}

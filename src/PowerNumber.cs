/*
 * Shows one side's attack power as an animated number with a combat-state icon, and dims or
 * highlights both when the turn changes. TurnManager events drive it: a Draw phase zeroes the
 * value, and the pass-turn and get-turn events run mirrored glow and fade animations chosen by
 * isPlayer. ChangePower updates the stored power at once, while a coroutine counts the text toward
 * it and a colour tween flashes it. The flashes counter and flashBaseColor let overlapping flashes
 * share one base colour.
 */
using DG.Tweening;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PowerNumber : MonoBehaviour
{
    /// <summary>
    /// Picks which half of the mirrored turn animations this display plays: the player's side
    /// brightens on getting the turn, the other side on passing it.
    /// </summary>
    [SerializeField] private bool isPlayer;
    [Header("Attack Power Display")]
    public int power;
    TextMeshProUGUI powerText;
    // The colour before the running flashes, kept while any of them is still animating.
    Color32 flashBaseColor;
    /// <summary>
    /// Number of colour flashes still running; the first to start records flashBaseColor, and each
    /// one decrements this when its return tween ends.
    /// </summary>
    int flashes;

    [Header("Combat States Display")]
    [SerializeField] private Image combatStateImage;
    [SerializeField] private Sprite[] combatStateSprites;

    [Header("VFX")]
    [SerializeField] private RectTransform textGlow;
    [SerializeField] private RectTransform combatStateGlow;

    private void Awake() {
        powerText = GetComponent<TextMeshProUGUI>();
        powerText.text = "0";
    }

    private void Start() {
        TurnManager.Instance.OnPhaseChanged += ResetAttackPower;
        TurnManager.Instance.OnPassTurn += HandlePassTurn;
        TurnManager.Instance.OnGetTurn += HandleGetTurn;
    }

    /// <summary>
    /// Only the Draw phase clears the value; the text is set directly, without the count animation,
    /// and the icon goes to the third sprite.
    /// </summary>
    private void ResetAttackPower(Phase phase) {
        if (phase != Phase.Draw) {
            return;
        }
        power = 0;
        powerText.text = "0";
        combatStateImage.sprite = combatStateSprites[2];
    }

    public void ChangePower(int value) {
        StartCoroutine(ChangePower_Cor());
        IEnumerator ChangePower_Cor() {
            // power is set before the animation runs, so Power() and a second ChangePower call
            // already see the new total; e.g. power 3 with value 5 stores 8 and the text counts
            // from 3 toward 8.
            float startValue = power;
            float goalNumber = power + value;
            power = power + value;

            // Only the first of overlapping flashes reads the current colour, so later ones return
            // to that colour and not to a tint still in progress.
            if (flashes++ == 0) flashBaseColor = (Color32)powerText.color;
            var originalColor = flashBaseColor;
            Color32 negativeColor = new Color32(255, 0, 0, 200);
            Color32 positiveColor = new Color32(102, 255, 0, 200);

            // Only a positive value flashes green; zero or a negative value takes the red branch.
            if (value > 0) powerText.DOColor(positiveColor, 0.5f).OnComplete(() => powerText.DOColor(originalColor, 0.5f).OnComplete(() => flashes--));
            else powerText.DOColor(negativeColor, 0.5f).OnComplete(() => powerText.DOColor(originalColor, 0.5f).OnComplete(() => flashes--));

            float elapsed = 0;
            while (elapsed < 2) {
                elapsed += Time.deltaTime;
                // startValue is fed back into Lerp each frame, so the number moves fast at first
                // and then slows; once elapsed passes 2 the factor clamps to 1 and the text lands
                // exactly on goalNumber.
                startValue = Mathf.Lerp(startValue, goalNumber, elapsed / 2);
                powerText.text = System.Convert.ToInt32(startValue).ToString();
                yield return null;
            }
        }
    }

    /// <summary>
    /// Only Attack and Defense change the sprite; any other state leaves the current icon in place.
    /// </summary>
    public void SetCombatState(CombatManager.State state) {
        switch (state) {
            case CombatManager.State.Attack:
                combatStateImage.sprite = combatStateSprites[0];
                break;
            case CombatManager.State.Defense:
                combatStateImage.sprite = combatStateSprites[1];
                break;
        }
    }

    public int Power() {
        return power;
    }
    
    /// <summary>
    /// On the player's side, passing the turn snaps both glows to x -50 and dims to 0.4 in 0.15 s;
    /// on the opponent's side the glows slide to x 50 over 3.25 s and only then fade up to 0.8.
    /// HandleGetTurn does the reverse.
    /// </summary>
    private void HandlePassTurn(object sender, System.EventArgs eventArgs) {
        if (isPlayer) {
            combatStateGlow.anchoredPosition = Vector2.right * -50;
            textGlow.anchoredPosition = Vector2.right * -50;
            combatStateImage.DOFade(0.4f, 0.15f);
            powerText.DOFade(0.4f, 0.15f);
        }
        else {
            combatStateGlow.DOAnchorPosX(50, 3.25f).SetEase(Ease.InOutExpo);
            textGlow.DOAnchorPosX(50, 3.25f).SetEase(Ease.InOutExpo).OnComplete(() => {
                combatStateImage.DOFade(0.8f, 1);
                powerText.DOFade(0.8f, 1);
                
            });
        }
    }
    private void HandleGetTurn(object sender, System.EventArgs e) {
        if (isPlayer) {
            combatStateGlow.DOAnchorPosX(50, 3.25f).SetEase(Ease.InOutExpo);
            textGlow.DOAnchorPosX(50, 3.25f).SetEase(Ease.InOutExpo).OnComplete(() => {
                combatStateImage.DOFade(0.8f, 1);
                powerText.DOFade(0.8f, 1);

            });
        }
        else {
            combatStateGlow.anchoredPosition = Vector2.right * -50;
            textGlow.anchoredPosition = Vector2.right * -50;
            combatStateImage.DOFade(0.4f, 0.15f);
            powerText.DOFade(0.4f, 0.15f);
        }

    }
}

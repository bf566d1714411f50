/*
 * Drives the end-turn button: its label and the phase status texts, the click that completes the
 * current phase and hands the turn over, and the turn icon's flip animation with the matching
 * camera move. Update rewrites the labels every frame from TurnManager, CombatManager and
 * CardHolderManager state. A click and TurnManager's automatic pass both run the icon flip, the
 * move to the opponent's view and a turn pass, while ChangeTurnIcon_Server turns things back to
 * the player. The button and CanvasGroup are static, so DisableClicking and EnableClicking need no
 * instance.
 */
using System.Collections;
using System.Threading.Tasks;
using DG.Tweening;
using NakamaRuntime;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SwitchTurnButton : MonoBehaviour {
    /// <summary>
    /// Set in Awake, so the last instance to wake is the one reachable here.
    /// </summary>
    public static SwitchTurnButton Instance { get; private set; }
    /// <summary>
    /// Static, so it refers to the button of the most recently awakened instance.
    /// </summary>
    private static Button button;
    private static CanvasGroup canvasGroup;
    [SerializeField] private TextMeshProUGUI text;
    private CameraMovement cameraMovement;
    [SerializeField] private Transform turnIcon;
    [SerializeField, Space(5f)] private Image playerTurnIcon;
    [SerializeField] private Image opponentTurnIcon;
    [SerializeField] private TextMeshProUGUI playerTurnState;
    [SerializeField] private TextMeshProUGUI opponentTurnState;
    public GameObject disabledIcon;

    private void Awake() {
        Instance = this;
        button = GetComponent<Button>();
        button.onClick.AddListener(Click);
        canvasGroup = GetComponent<CanvasGroup>();
    }

    private void Start() {
        cameraMovement = Camera.main!.gameObject.GetComponent<CameraMovement>();
        // Handlers run in subscription order, so ChangeTurnIcon's IsMyTurn check and the camera
        // move happen before PassTurn.
        TurnManager.Instance.OnPassTurnAutomatically += ChangeTurnIcon;
        TurnManager.Instance.OnPassTurnAutomatically += MoveCamera;
        TurnManager.Instance.OnPassTurnAutomatically += PassTurn;
    }

    private void Update() {
        HandleButtonText();
        // Rewritten every frame from the phase controller's completion flags for each side.
        playerTurnState.text = TurnManager.Instance.phaseTransitionController.playerCompletePhase ? "Hết lượt" : "Còn lượt";
        opponentTurnState.text = TurnManager.Instance.phaseTransitionController.opponentCompletePhase ? "Hết lượt" : "Còn lượt";
    }

    private void HandleButtonText() {
        // On the opponent's turn the label only reflects the phase; the disabled icon shows during
        // Effect, CombatCalculation and Draw. Phases not listed leave the label as it was.
        if (!TurnManager.Instance.IsMyTurn()) {
            switch (TurnManager.Instance.currentPhase) {
                case Phase.PreCombat:
                    disabledIcon.SetActive(false);
                    text.text = "Lượt\nđối thủ"; return;
                case Phase.NumberCard:
                    disabledIcon.SetActive(false);
                    text.text = "Lượt\nđối thủ";
                    return;
                case Phase.Battle:
                    disabledIcon.SetActive(false);
                    text.text = "Lượt\nđối thủ"; return;
                case Phase.Effect:
                    disabledIcon.SetActive(true);
                    text.text = "Đang\nchờ";
                    return;
                case Phase.CombatCalculation:
                    disabledIcon.SetActive(true);
                    text.text = "Đang\nchờ";
                    return;
                case Phase.Setup:
                    disabledIcon.SetActive(false);
                    text.text = "Bỏ qua";
                    return;
                case Phase.Draw:
                    disabledIcon.SetActive(true);
                    text.text = "Đang\nchờ";
                    return;
            }
            return;
        }

        switch (TurnManager.Instance.currentPhase) {
            case Phase.PreCombat:
                disabledIcon.SetActive(false);
                // In PreCombat the label tells whether a hero card has been picked; the icon state
                // set just above is overridden here.
                if (CombatManager.Instance.GetPlayerHeroCard() != null)
                {
                    disabledIcon.SetActive(false);
                    text.text = "Xác\nnhận";
                }
                else 
                {
                    disabledIcon.SetActive(true);
                    text.text = "Chưa\nchọn";
                }
                return;

            case Phase.NumberCard:
                disabledIcon.SetActive(false);
                // The label depends on whether the player's number-card holder has any cards.
                text.text = CardHolderManager.Instance.playerNumberCardHolder.Cards().Count > 0 ? "Đánh\nsố" : "Không\nđánh số"; return;
            case Phase.Battle:
                disabledIcon.SetActive(false);
                text.text = "Bỏ qua\nlượt"; return;
            case Phase.Effect:
                disabledIcon.SetActive(true);
                text.text = "Đang\nchờ";
                return;
            case Phase.CombatCalculation:
                disabledIcon.SetActive(true);
                text.text = "Đang\nchờ";
                return;
            case Phase.Setup:
                disabledIcon.SetActive(false);
                text.text = "Bỏ qua";
                return;
            case Phase.Draw:
                disabledIcon.SetActive(true);
                text.text = "Đang\nchờ";
                return;
        }
    }

    private void PassTurn() {
        TurnManager.Instance.PassTurn();
    }

    public async void Click() {
        // Clicks do nothing outside the player's turn, or in PreCombat until the player's phase
        // requirements are already complete.
        if (!TurnManager.Instance.turnData.isMyTurn) {
            return;
        }
        if (!TurnManager.Instance.phaseTransitionController.playerCompletePhase && TurnManager.Instance.currentPhase == Phase.PreCombat) {
            return;
        }

        // The icon flip and camera move start before the phase is marked complete, and the 100 ms
        // wait comes before the timer stops.
        ChangeTurnIcon();
        MoveCamera();
        TurnManager.Instance.phaseTransitionController.CompletePhaseRequirements(TurnManager.Instance.currentPhase);
        await Task.Delay(100);
        Timer.Instance.StopTimer();
        // Confirming the number-card phase while in Defense re-applies the defense state locally
        // and reports it to the server with false.
        if (TurnManager.Instance.currentPhase == Phase.NumberCard && CombatManager.Instance.playerState == CombatManager.State.Defense) {
            CombatManager.Instance.SetDefenseState_Player();
            await NakamaServer.Instance.ServerRPC_SetCombatState(false);
        }

        // While the phase requirements are not all complete, the turn is only passed and the phase
        // stays; once they are, the phase advances as well.
        if (!TurnManager.Instance.phaseTransitionController.ArePhaseRequirementsCompleted()) {
            TurnManager.Instance.PassTurn();
            return;
        }
        
        // In PreCombat the turn is passed first and the phase advances a second later; in other
        // phases the phase advances locally and on the server before the turn is passed.
        if (TurnManager.Instance.currentPhase == Phase.PreCombat) {
            TurnManager.Instance.PassTurn();
            await Task.Delay(1000);
            TurnManager.Instance.ProgressToNextPhase();
            await NakamaServer.Instance.ServerRPC_ProgressToNextPhase();
        }
        else {
            TurnManager.Instance.ProgressToNextPhase();
            await NakamaServer.Instance.ServerRPC_ProgressToNextPhase();
            TurnManager.Instance.PassTurn();
        }
    }

    public void InitTurnIcon(bool isMyTurn) {
        // This client's turn faces the icon at 0 degrees, the opponent's at 180 around Y.
        var rotation = isMyTurn ? new Vector3(0, 0, 0) : new Vector3(0, 180, 0);
        StartCoroutine(InitTurnIcon_Cor(isMyTurn));
        IEnumerator InitTurnIcon_Cor(bool isMyTurn) {
            turnIcon.DOLocalRotate(rotation, 0.25f);
            // 0.115 s is just under half of the 0.25 s rotation, so the icons swap near the middle
            // of the turn.
            yield return new WaitForSeconds(0.115f);
            if (isMyTurn) {
                playerTurnIcon.enabled = true;
                opponentTurnIcon.enabled = false;
            }
            else {
                playerTurnIcon.enabled = false;
                opponentTurnIcon.enabled = true;
            }
        }
    }

    public void ChangeTurnIcon() {
        // Does nothing once it is no longer this client's turn.
        if (!TurnManager.Instance.IsMyTurn()) return;
        StartCoroutine(ChangeTurnIcon_Cor());
        IEnumerator ChangeTurnIcon_Cor() {
            // Scales to 1.1, rotates to 180 around Y, swaps to the opponent icon mid-rotation,
            // then settles back to scale 1 with an overshooting ease.
            turnIcon.DOScale(1.1f, 0.125f);
            Vector3 rotation = Vector3.up * 180;
            yield return new WaitForSeconds(0.125f);
            turnIcon.DOLocalRotate(rotation, 0.25f);
            yield return new WaitForSeconds(0.115f);
            turnIcon.DOScale(1f, 0.125f).SetEase(Ease.OutBack);
            playerTurnIcon.enabled = false;
            opponentTurnIcon.enabled = true;
        }
    }

    public void ChangeTurnIcon_Server() {
        // Not gated on the turn: it moves the camera back to the player's view and turns the icon
        // to 0 with the player icon shown.
        cameraMovement.MoveToPlayerPerspective();
        StartCoroutine(ChangeTurnIcon_Cor());
        IEnumerator ChangeTurnIcon_Cor() {
            Vector3 rotation = Vector3.zero;
            turnIcon.DOLocalRotate(rotation, 0.25f);
            yield return new WaitForSeconds(0.115f);
            playerTurnIcon.enabled = true;
            opponentTurnIcon.enabled = false;
        }
    }

    public static void DisableClicking() {
        button.interactable = false;
    }

    public static async void EnableClicking() {
        // Waits 350 ms before the button becomes clickable again.
        await Task.Delay(350);
        button.interactable = true;
    }

    public void MoveCamera() {
        cameraMovement.MoveToOpponentPerspective();
    }
}

/*
 * Collects card effects played during a turn into a chain and resolves them when the turn enters
 * the Effect phase. SpawnChainEffect adds a card and its on-screen marker to two parallel lists.
 * These lists must stay index-aligned, because resolution and DestroyEffect find a card's marker
 * by the card's index. Resolution runs newest first and awaits each effect. It then reports the
 * Effect requirement done, and Update waits for both sides to complete the phase before advancing.
 */
using EditorAttributes;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

public class ChainManager : MonoBehaviour
{
    public static ChainManager Instance { get; private set;}

    public List<Card> cardEffectsList;
    public List<ChainEffect> effectGameObjectsList;
    [Space]
    public ChainEffect chainEffect;
    public RectTransform chainEffectSpawnSection;
    public bool checkForComplete;

    /// <summary>
    /// Inspector buttons that run ResolveChain and SpawnEffectTest from the editor.
    /// </summary>
    [ButtonField(nameof(ResolveChain))][SerializeField] Void resolveChain;
    [ButtonField(nameof(SpawnEffectTest))][SerializeField] Void spawnEffect;

    private void Awake()
    {
        // Made a root object, because DontDestroyOnLoad works only on root objects.
        transform.SetParent(null);
        DontDestroyOnLoad(this);
        Instance = this;
    }

    private void Start()
    {
        // Subscribing in Start relies on TurnManager.Instance being set during an Awake, which
        // Unity runs before any Start in the scene.
        TurnManager.Instance.OnPhaseChanged += HandleEffectPhase;
    }

    private async void HandleEffectPhase(Phase phase)
    {
        if (phase != Phase.Effect) return;

        // Arms the Update poll that ends the phase once both sides have completed it.
        checkForComplete = true;

        // Turn switching is blocked while the chain resolves, and this side's Effect requirement
        // is marked complete only after every effect has finished.
        SwitchTurnButton.DisableClicking();
        await ResolveChain();
        TurnManager.Instance.phaseTransitionController.CompletePhaseRequirements(Phase.Effect, "effect");
    }

    public void SpawnChainEffect(Card card)
    {
        ChainEffect child = Instantiate(chainEffect, chainEffectSpawnSection.transform);
        child.Initialize(card.GetCardData());

        effectGameObjectsList.Add(child);
        cardEffectsList.Add(card);
    }

    public void SpawnEffectTest()
    {
        ChainEffect child = Instantiate(chainEffect, chainEffectSpawnSection.transform);
        // Editor test helper that queues the player's first hero card, so at least one hero card
        // must exist.
        child.Initialize(CardHolderManager.Instance.playerCardManager.heroCards[0].cardData);

        effectGameObjectsList.Add(child);
        cardEffectsList.Add(CardHolderManager.Instance.playerCardManager.heroCards[0]);
    }

    public void DestroyEffect(Card card)
    {
        // The marker sits at the card's index in the parallel list. Disabling it rather than
        // removing it keeps both lists aligned and makes ResolveChain skip that card's effect.
        var index = cardEffectsList.FindIndex(t => t == card);
        effectGameObjectsList[index].Disable();
    }

    public async Task ResolveChain()
    {
        await Task.Delay(1000);

        // An empty chain still takes visible time: it shows a notification between two 1.25 s
        // waits, after the initial one-second pause.
        if (cardEffectsList.Count == 0)
        {

            await Task.Delay(1250);
            NotificationText.Instance.ShowNormal(new Notification()
            {
                description = "Không có hiệu ứng nào để thực hiện"
            });
            await Task.Delay(1250);
            return;
        }

        // Walking from the end resolves the last card added first, and removing at i while
        // counting down keeps lower indices valid. For example, with A, B, C queued, C resolves,
        // then B, then A, each followed by a 0.5 s pause.
        for (int i = cardEffectsList.Count - 1; i >= 0; i--)
        {
            // A destroyed card, or one whose marker was disabled (cancelled), performs no effect;
            // its marker is still resolved.
            if (cardEffectsList[i] != null && effectGameObjectsList[i].gameObject.activeSelf)
                await cardEffectsList[i].PerformEffect();

            Debug.Log(effectGameObjectsList[i], gameObject);
            effectGameObjectsList[i].Resolve();

            cardEffectsList.RemoveAt(i);
            effectGameObjectsList.RemoveAt(i);

            await Task.Delay(500);
        }

        effectGameObjectsList.Clear();
        cardEffectsList.Clear();
    }

    private void Update()
    {
        // Polls each frame only while HandleEffectPhase has armed it; disarming after firing makes
        // EndEffectPhase run once per Effect phase.
        if (!checkForComplete) return;

        if (TurnManager.Instance.phaseTransitionController.playerCompletePhase && TurnManager.Instance.phaseTransitionController.opponentCompletePhase)
        {
            EndEffectPhase();
            checkForComplete = false;
        }
    }

    private async void EndEffectPhase()
    {
        Debug.Log("End effect phase, begin combat calculation");

        TurnManager.Instance.ProgressToNextPhase();
    }
}

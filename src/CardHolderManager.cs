/*
 * Gives the scene one access point that forwards skill checks to the player and opponent number
 * holders. It also rolls a die value for the server and relays card-glow requests as events to
 * subscribers. Instance is set in Awake, so callers must not use it before then.
 */
using UnityEngine;

public class CardHolderManager : MonoBehaviour
{
    /// <summary>
    /// Holds the last value rolled by FlipCoin, from 1 to 6.
    /// </summary>
    [HideInInspector] public int random;

    [Header("Player Section")]
    public CardManager playerCardManager;
    public Hand playerHand;

    [Header("Opponent Section")]
    public CardManager opponentCardManager;
    public Hand opponentHand;

    [Header("Number Card Holder")]
    [SerializeField] public CardHolder playerNumberCardHolder;
    /// <summary>
    /// This is the opponent's number holder; both opponent skill checks read it.
    /// </summary>
    [SerializeField] public CardHolder opponentCardHolder;

    [Header("Spell Card Holder")]
    [SerializeField] public CardHolder playerSpellCardHolder;
    [SerializeField] public CardHolder opponentSpellCardHolder;

    public static CardHolderManager Instance { get; private set; }

    public event System.EventHandler OnShowCardGlow;
    public event System.EventHandler OnHideCardGlow;

    private void Awake()
    {
        Instance = this;
    }

    public bool PlayerCanUseMainSkill()
    {
        return playerNumberCardHolder.HeroCardCanUseMainSkill();
    }

    public bool PlayerCanUseSubSkill()
    {
        return playerNumberCardHolder.HeroCardCanUseSubSkill();
    }

    public bool OpponentCanUseMainSkill()
    {
        return opponentCardHolder.OpponentHeroCardCanUseMainSkill();
    }

    public bool OpponentCanUseSubSkill()
    {
        return opponentCardHolder.OpponentHeroCardCanUseSubSkill();
    }

    public async void FlipCoin()
    {
        // The int overload of Random.Range excludes its upper bound, so values run from 1 to 6.
        // The value is stored in random before it is sent.
        random = Random.Range(1, 7);
        await NakamaServer.Instance.ServerRPC_GetDiceResult(random);
    }

    public void HideCardGlow()
    {
        OnHideCardGlow?.Invoke(this, System.EventArgs.Empty);
    }

    public void ShowCardGlow()
    {
        OnShowCardGlow?.Invoke(this, System.EventArgs.Empty);
    }
}

/// <summary>
/// Setup spell ("Quăng"): used a round after it is set, its owner discards one card from hand
/// through DiscardManager.
/// </summary>
public class QuangTinh : SpellCard, IDiscard
{
    public void StartDiscarding()
    {
        DiscardManager.Instance.StartDiscarding(1, this);
    }

    public void EndDiscarding()
    {
        // DiscardManager has left discard mode already; the spent spell leaves at the round's end.
        used = true;
    }

    public void StopDiscarding()
    {
        DiscardManager.Instance.StopDiscarding();
    }

    protected override bool PassCondition()
    {
        // The hand holds one reserved child besides its cards.
        return CardHolderManager.Instance.playerHand.transform.childCount - 1 > 0;
    }
}

/// <summary>
/// Plain hero: its skills work through HeroCard alone.
/// </summary>
public class SonTinh : HeroCard
{
    protected override bool PassCondition()
    {
        return true;
    }

    public override void GetTargeted(Card source)
    {
    }
}

/// <summary>
/// What a board holder takes: number cards or spell cards.
/// </summary>
public enum CardHolderType
{
    Num,
    Spell
}

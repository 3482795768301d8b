/// <summary>
/// Three card holder kinds: Num, Spell and Graveyard.
/// </summary>
public enum CardHolderType {
    Num,
    Spell,
    Graveyard
}

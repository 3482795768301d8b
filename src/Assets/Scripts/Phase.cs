/// <summary>
/// Six phases, from Draw through CombatCalculation, in declaration order.
/// </summary>
public enum Phase {
    Draw,
    PreCombat,
    NumberCard,
    SpellCard,
    Effect,
    CombatCalculation
}

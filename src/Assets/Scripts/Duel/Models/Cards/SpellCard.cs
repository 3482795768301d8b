/*
 * Spell card in a duel: base id and copy index plus a read-only IsSet flag.
 */
namespace JALDALIX.Duel
{
    public class SpellCard : Card
    {
        public SpellCard(string id, short copyIdx) : base(id, copyIdx)
        {
        }

        public bool IsSet { get; }
    }
}

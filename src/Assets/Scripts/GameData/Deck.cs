/*
 * Deck of card ids split into hero and spell lists. The lists passed in are stored as the same
 * references, not copied.
 */
using System.Collections.Generic;

namespace JALDALIX
{
    public class Deck
    {
        public List<string> Heros { get; private set; }
        public List<string> Spells { get; private set; }

        public Deck(List<string> hero, List<string> spell)
        {
            Heros = hero;
            Spells = spell;
        }
    }
}

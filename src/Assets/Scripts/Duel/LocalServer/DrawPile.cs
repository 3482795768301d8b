/*
 * Builds one player's pile of card identities from the deck's spell ids and then the number-card
 * ids, and shuffles it.
 */
using System.Collections.Generic;
using System.Linq;

namespace JALDALIX.Duel.LocalServer {
    public class DrawPile {
        public List<CardIdentify> Cards { get; } = new List<CardIdentify>();

        public int Count => Cards.Count;

        public DrawPile(short playerIdx, Deck deck, List<string> numberCards) {
            Cards.Clear();
            foreach(string cardId in deck.Spells) {
                // cardIdx counts copies of the same id already added, so duplicates are numbered
                // 0, 1, 2. Three "1" entries would get indexes 0, 1 and 2, and the count spans
                // both loops.
                short cardIdx = (short)Cards.Count(card => card.CardId == cardId);
                Cards.Add(new CardIdentify(playerIdx, cardId, cardIdx));

            }
            foreach(string cardId in numberCards) {
                short cardIdx = (short)Cards.Count(card => card.CardId == cardId);
                Cards.Add(new CardIdentify(playerIdx, cardId, cardIdx));

            }
            // Shuffling runs after both loops, so spells and number cards end up mixed.
            Shuffle();
        }

        public void Shuffle() {
            ListExtensions.Shuffle(Cards);
        }
    }
}

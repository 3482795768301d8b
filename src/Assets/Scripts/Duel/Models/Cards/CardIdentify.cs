/*
 * Identifies a card instance in a duel by owning player, card id and copy index. It also offers
 * two list factories: one built from id lists, one made of placeholders.
 */
using System.Collections.Generic;
using System.Linq;

namespace JALDALIX.Duel
{
    public class CardIdentify
    {
        public short PlayerIdx { get; }
        public string CardId { get; }
        public int CopyIdx { get; }

        public CardIdentify(short playerIdx, string cardId, int copyIdx)
        {
            PlayerIdx = playerIdx;
            CardId = cardId;
            CopyIdx = copyIdx;
        }
        
        /// <summary>
        /// Each entry's copy index is the count of earlier entries with the same id, so
        /// ["a","b","a"] yields copies 0, 0, 1. The scan makes this quadratic in list length.
        /// </summary>
        public static List<CardIdentify> Ids2Cards(List<string> cardIds, short playerIdx)
        {
            var cards = new List<CardIdentify>();
            foreach (var cardId in cardIds)
            {
                var copyCount = cards.Count(c => c.CardId == cardId);
                cards.Add(new CardIdentify(playerIdx, cardId, copyCount));
            }

            return cards;
        }
        
        /// <summary>
        /// Builds count placeholder entries that all share an empty id and copy index 0, so they
        /// can't be told apart. A count of zero or less returns an empty list.
        /// </summary>
        public static List<CardIdentify> Unknowns(int count, short playerIdx)
        {
            var cards = new List<CardIdentify>();
            for (var i = 0; i < count; i++)
            {
                cards.Add(new CardIdentify(playerIdx, "", 0));
            }
            return cards;
        }
    }
}

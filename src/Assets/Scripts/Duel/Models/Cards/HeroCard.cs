/*
 * Hero card model in a duel, holding power, life counter and skill names. It also has a factory
 * that turns a list of ids into hero cards.
 */
using System.Collections.Generic;
using System.Linq;

namespace JALDALIX.Duel
{
   public class HeroCard : Card
    {
        public short Power { get; }
        public short LifeCounter { get; }
        public string MainSkill { get; set; }
        public string SubSkill { get; set; }
        public string UltimateSkill { get; set; }

        public HeroCard(string id, int copyIdx) : base(id, copyIdx)
        {
        }
        
        /// <summary>
        /// Copies are numbered the same way as in CardIdentify.Ids2Cards. Each card's copy index is
        /// the count of earlier cards with the same id, so [x, x] gives copies 0 and 1. The result
        /// is typed as a list of the base Card.
        /// </summary>
        public static List<Card> Ids2Cards(List<string> cardIds)
        {
            var cards = new List<Card>();
            foreach (var cardId in cardIds)
            {
                var copyCount = cards.Count(c => c.Id == cardId);
                cards.Add(new HeroCard(cardId, copyCount));
            }

            return cards;
        }
    }
}

/*
 * Number card in a duel, carrying only the base id and copy index.
 */
namespace JALDALIX.Duel
{
    public class NumberCard: Card
    {
        public NumberCard(string id, short copyIdx) : base(id, copyIdx)
        {
        }
    }
}

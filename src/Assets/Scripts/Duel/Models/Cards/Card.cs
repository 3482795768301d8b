/*
 * Base for duel cards. A card is identified by a string id plus a copy index that tells duplicates
 * of the same id apart.
 */
namespace JALDALIX.Duel
{
    public abstract class Card
    {
        public string Id { get; }
        public short CopyIdx { get; }

        public Card(string id, short copyIdx)
        {
            Id = id;
            CopyIdx = copyIdx;
        }
        
        /// <summary>
        /// The int overload narrows with a cast, so values outside the short range wrap around.
        /// </summary>
        public Card(string id, int copyIdx)
        {
            Id = id;
            CopyIdx = (short)copyIdx;
        }
    }
}

/*
 * Player profile record holding id, name and Avt strings, each assigned once in the constructor
 * and read-only afterwards.
 */
namespace JALDALIX.Duel
{
    public class PlayerDetailData
    {
        public string Id { get; }
        public string Name { get; }
        public string Avt { get; }
        
        public PlayerDetailData(string id, string name, string avt)
        {
            Id = id;
            Name = name;
            Avt = avt;
        }
    }
}

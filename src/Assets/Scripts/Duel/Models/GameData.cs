/*
 * Duel state snapshot: an array of per-player data plus the current turn's data, both references
 * set once at construction.
 */
namespace JALDALIX.Duel
{
    public class GameData
    {
        public PlayerData[] PlayerDatas { get; }
        public TurnData TurnData { get; }

        public GameData(PlayerData[] playerDatas, TurnData turnData)
        {
            PlayerDatas = playerDatas;
            TurnData = turnData;
        }
    }
}

/*
 * Payload for a new duel. It bundles the game state, the UserPlayerIdx value and an array of
 * player detail records, all set once in the constructor.
 */
namespace JALDALIX.Duel
{
    public class NewGameData
    {
        public GameData GameData { get; }
        public short UserPlayerIdx { get; }
        public PlayerDetailData[] DetailDatas { get; }
        
        public NewGameData(GameData gameData, short userPlayerIdx, PlayerDetailData[] detailDatas)
        {
            GameData = gameData;
            UserPlayerIdx = userPlayerIdx;
            DetailDatas = detailDatas;
        }
    }
}

/*
 * Message carrying a turn index and a player-turn index. Client passes both unchanged to
 * DuelManager.NextTurn.
 */
namespace JALDALIX.Duel
{
    public class NextTurnMessage: IMessage
    {
        public int TurnIdx { get; private set; }
        public short PlayerTurnIdx { get; private set; }

        public NextTurnMessage(int turnIdx, short playerTurnIdx)
        {
            TurnIdx = turnIdx;
            PlayerTurnIdx = playerTurnIdx;
        }
    }
}

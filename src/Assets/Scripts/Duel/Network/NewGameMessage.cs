/*
 * Message carrying a NewGameData payload, which Client.Receive routes to NewGame.
 */
namespace JALDALIX.Duel
{
    public class NewGameMessage : IMessage
    {
        public NewGameData Data { get; }

        public NewGameMessage(NewGameData data)
        {
            Data = data;
        }
    }
}

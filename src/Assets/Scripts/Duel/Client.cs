/*
 * Receives duel messages on the client side. Receive picks a handler by the message's runtime
 * type, and each handler drives a DuelManager. Send hands outgoing messages to whatever server is
 * assigned. A NewGameMessage has to come first, because it creates the DuelManager that the start
 * and next-turn handlers call into. Messages of any other type fall through the switch and are
 * dropped without notice.
 */
using UnityEngine;

namespace JALDALIX.Duel
{
    public class Client
    {
        /// <summary>
        /// Must be assigned before Send is called, since Send dereferences it directly.
        /// </summary>
        public IServer Server { set; get; }
        public DuelManager DuelManager { get; private set; }

        public void Receive(IMessage message)
        {
            switch (message)
            {
                case NewGameMessage newGameMessage:
                    NewGame(newGameMessage);
                    break;
                case StartGameMessage startGameMessage:
                    StartGame(startGameMessage);
                    break;
                case NextTurnMessage nextTurnMessage:
                    NextTurn(nextTurnMessage);
                    break;
            }
        }

        public void Send(IMessage message)
        {
            Server.Receive(message);
        }

        public void NewGame(NewGameMessage message)
        {
            // Each new-game message builds a fresh DuelManager, replacing any previous one along
            // with its state.
            DuelManager = new DuelManager(this);
            DuelManager.CreateNewGame(message.Data);
        }

        void StartGame(StartGameMessage message)
        {
            DuelManager.StartGame(message.Cards);
        }

        void NextTurn(NextTurnMessage message)
        {
            DuelManager.NextTurn(message.TurnIdx, message.PlayerTurnIdx);
        }
    }
}

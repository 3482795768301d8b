/*
 * Message carrying a list of card identities, which Client hands straight to
 * DuelManager.StartGame.
 */
using System.Collections.Generic;

namespace JALDALIX.Duel
{
    public class StartGameMessage : IMessage
    {
        public List<CardIdentify> Cards { get; private set; }

        public StartGameMessage(List<CardIdentify> cards)
        {
            Cards = cards;
        }

        
    }
}

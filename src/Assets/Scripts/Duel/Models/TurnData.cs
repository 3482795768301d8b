/*
 * Tracks the current turn: its index, PlayerTurn, phase, and the heroes and number cards involved.
 * The constructor starts at turn 0 in Setup; NextTurn advances the index and enters Draw.
 */
using System.Collections.Generic;

namespace JALDALIX.Duel
{
    public class TurnData
    {
        public int TurnIdx { get; private set; }
        public short PlayerTurn { get; private set; }
        public Phase CurrentPhase { get; private set; }
        public List<CardIdentify> CombatHeros { get; private set; }
        public List<CardIdentify> PlayedNumberCards { get; private set; }
        
        public TurnData()
        {
            TurnIdx = 0;
            PlayerTurn = 0;
            CurrentPhase = Phase.Setup;
            CombatHeros = new List<CardIdentify>();
            PlayedNumberCards = new List<CardIdentify>();
        }

        public void NextTurn(short playerTurnIdx)
        {
            TurnIdx++;
            PlayerTurn = playerTurnIdx;
            CurrentPhase = Phase.Draw;
            // Both lists are cleared in place rather than replaced, so any code holding these list
            // references sees them emptied.
            CombatHeros.Clear();
            PlayedNumberCards.Clear();
        }
    }
}

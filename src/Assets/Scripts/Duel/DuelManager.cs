/*
 * Client-side duel state. CreateNewGame stores the player details, game data and local player
 * index, and must run before any method that reads GameData. StartGame gives the given cards to
 * the local player and an equal count of CardIdentify.Unknowns to the opponent. NextTurn advances
 * the shared TurnData.
 */
using System.Collections.Generic;
using UnityEngine;

namespace JALDALIX.Duel
{
    public class DuelManager
    {
        Client Client { get; }
        public PlayerDetailData[] DetailDatas { get; private set; }
        public GameData GameData { get; private set; }
        public TurnData TurnData => GameData.TurnData;
        public short UserPlayerIdx { get; private set; }
        /// <summary>
        /// Assumes two players: index 0 maps to 1, any other value maps to 0.
        /// </summary>
        public short OppPlayerIdx => (short)(UserPlayerIdx == 0 ? 1 : 0);

        public DuelManager(Client client)
        {
            Client = client;
        }

        public void CreateNewGame(NewGameData data)
        {
            Debug.Log("Duel manager create game");
            DetailDatas = data.DetailDatas;
            GameData = data.GameData;
            UserPlayerIdx = data.UserPlayerIdx;
        }

        public void StartGame(List<CardIdentify> cards)
        {
            Debug.Log("Duel manager start game");
            Draw(UserPlayerIdx, cards);
            Draw(OppPlayerIdx, CardIdentify.Unknowns(cards.Count, OppPlayerIdx));
        }

        void Draw(short playerIdx, List<CardIdentify> cardIdentifies)
        {
            var playerData = GetPlayerData(playerIdx);
            playerData.Draw(cardIdentifies);
        }

        public PlayerData GetPlayerData(int playerIdx) => GameData.PlayerDatas[playerIdx];

        public void NextTurn(int turnIdx, short playerTurnIdx)
        {
            // A wrong turn index is only logged; the turn still advances.
            if (turnIdx != TurnData.TurnIdx + 1)
            {
                Debug.LogError("Toang");
            }
            
            TurnData.NextTurn(playerTurnIdx);
        }
    }
}

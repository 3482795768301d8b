/*
 * Runs a bot match locally against the Client passed to the constructor. StartBotGame drives
 * setup: it builds the player details, decks, draw piles and game data, and keeps them in fields.
 * It then sends the client a NewGameMessage followed by a StartGameMessage. Messages that arrive
 * through Receive are only logged. The user is index 0 and the bot is index 1 throughout.
 */
using UnityEngine;
using System.Collections.Generic;

namespace JALDALIX.Duel.LocalServer {
    public class LocalServer : IServer {
        private Client Client { get; set; }
        /// <summary>
        /// CreateBotGameData and StartNewGame use the literals 0 and 1, so these two fields must
        /// keep those values to stay in agreement.
        /// </summary>
        private short userIdx = 0;
        private short botIdx = 1;
        private List<PlayerDetailData> playerDetailDatas;
        private GameData gameData;
        private List<DrawPile> drawPiles;

        public LocalServer(Client client) {
            Client = client;
        }

        /// <summary>
        /// Switches on the message's runtime type. Only StartGameMessage and NextTurnMessage are
        /// logged, and any other type falls through with no effect.
        /// </summary>
        public void Receive(IMessage message) {
            switch(message){
                case StartGameMessage: 
                    Debug.Log("Start game message received: " + message);
                    break;
                case NextTurnMessage:
                    Debug.Log("Next turn message received: " + message);
                    break;
                
            }
        }

        /// <summary>
        /// GenerateNewBotGame must run first because it fills playerDetailDatas, gameData and
        /// drawPiles. The client gets the new-game data before the start message.
        /// </summary>
        public void StartBotGame() {
            Client.Receive(new NewGameMessage(GenerateNewBotGame()));

            Client.Receive(new StartGameMessage(StartNewGame()));
        }

        private NewGameData GenerateNewBotGame() {
            PlayerDetailData user = new PlayerDetailData("user_id", "You", "");
            PlayerDetailData bot = new PlayerDetailData("bot_id", "Bot", "");
            playerDetailDatas = new List<PlayerDetailData>() {
                user,
                bot
            };
            gameData = CreateBotGameData();
            NewGameData newGameData = new NewGameData(gameData, userIdx, playerDetailDatas.ToArray());
            return newGameData;
        }

        /// <summary>
        /// Returns ten fixed cards, card_id_1 to card_id_10, each with index 3. The first five
        /// belong to player 0 and the rest to player 1, and none are taken from drawPiles.
        /// </summary>
        private List<CardIdentify> StartNewGame() {
            CardIdentify card1 = new CardIdentify(0, "card_id_1", 3);
            CardIdentify card2 = new CardIdentify(0, "card_id_2", 3);
            CardIdentify card3 = new CardIdentify(0, "card_id_3", 3);
            CardIdentify card4 = new CardIdentify(0, "card_id_4", 3);
            CardIdentify card5 = new CardIdentify(0, "card_id_5", 3);
            CardIdentify card6 = new CardIdentify(1, "card_id_6", 3);
            CardIdentify card7 = new CardIdentify(1, "card_id_7", 3);
            CardIdentify card8 = new CardIdentify(1, "card_id_8", 3);
            CardIdentify card9 = new CardIdentify(1, "card_id_9", 3);
            CardIdentify card10 = new CardIdentify(1, "card_id_10", 3);
            List<CardIdentify> cards = new List<CardIdentify>() {
                card1,
                card2,
                card3,
                card4,
                card5,
                card6,
                card7,
                card8,
                card9,
                card10,
            };
            return cards;
        }

        private GameData CreateBotGameData() {
            Deck userDeck = GetUserDeck();
            Deck botDeck = GetBotDeck();
            // Each pile gets its own number-card list. With the demo lists a pile holds one spell
            // and one number card, so Count is 2.
            DrawPile userDrawPile = new DrawPile(userIdx, userDeck, GetNumberCardList());
            DrawPile botDrawPile = new DrawPile(botIdx, botDeck, GetNumberCardList());
            drawPiles = new List<DrawPile>() {
                userDrawPile,
                botDrawPile,
            };
            // The first argument matches userIdx or botIdx, and the third is the pile's size when
            // it was built.
            PlayerData userPlayerData = new PlayerData(0, 30, userDrawPile.Count, HeroCard.Ids2Cards(userDeck.Heros));
            PlayerData botPlayerData = new PlayerData(1, 30, botDrawPile.Count, HeroCard.Ids2Cards(botDeck.Heros));
            List<PlayerData> playerDatas = new List<PlayerData>() {
                userPlayerData,
                botPlayerData
            };
            TurnData turnData = new TurnData();
            GameData gameData = new GameData(playerDatas.ToArray(), turnData);
            return gameData;
        }

        private Deck GetBotDeck() {
            return GetDemoDeck("0");
        }

        private Deck GetUserDeck() {
            return GetDemoDeck("0");
        }

        /// <summary>
        /// Each deck holds one hero id and one spell id, so the user and bot decks come out
        /// identical.
        /// </summary>
        private Deck GetDemoDeck(string demoDeckId) {
            List<string> heroIds = new List<string>() {
                "chau_hoa_phong"
            };
            List<string> spellIds = new List<string>() {
                "song_loi_kiem"
            };
            Deck deck = new Deck(heroIds, spellIds);
            return deck;
        }

        private List<string> GetNumberCardList() {
            List<string> numberCards = new List<string>(){
                "1"
            };
            return numberCards;
        }
    }
}

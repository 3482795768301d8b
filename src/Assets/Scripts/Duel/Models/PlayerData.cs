/*
 * One player's duel state: life points, a count of cards left in the draw pile, the graveyard,
 * hero and spell zones, and the hand. Draw lowers the pile count and appends the cards to the
 * hand. It then logs them unless the id is 1.
 */
using System.Collections.Generic;
using UnityEngine;

namespace JALDALIX.Duel
{
    public class PlayerData
    {
        private int _id;
        public int LifePoint { get; private set; }
        public int DrawPileNumber { get; private set; }
        public List<CardIdentify> GYPile { get; }
        public List<Card> HeroZone { get; }
        public List<Card> SpellZone { get; }
        public List<CardIdentify> Hands { get; }

        public PlayerData(int id, int lifePoint, int drawPileNumber, List<Card> heroZone)
        {
            _id = id;
            LifePoint = lifePoint;
            DrawPileNumber = drawPileNumber;
            GYPile = new List<CardIdentify>();
            // The list is stored as passed, so the caller and this object share one list.
            HeroZone = heroZone;
            SpellZone = new List<Card>();
            Hands = new List<CardIdentify>();
        }

        public void Draw(List<CardIdentify> cards)
        {
            // Lowered by the list size: 30 with 5 drawn gives 25.
            DrawPileNumber -= cards.Count;
            Hands.AddRange(cards);
            if (_id == 1) //don't debug the card of my opponent
            {
                return;
            }


            //check how many cards i have drew
            List<CardIdentify> drewCards = new List<CardIdentify>();
            // Only cards with PlayerIdx 0 are logged: 5 cards, 2 marked for player 1, logs 3.
            foreach (var card in cards)
            {
                if (card.PlayerIdx == 0)
                {
                    drewCards.Add(card);
                }
            }
            
            Debug.Log($"Player draw {drewCards.Count} cards");
            foreach (var card in drewCards)
            {
                Debug.Log("Card: " + card.CardId);
            }
        }
    }
}

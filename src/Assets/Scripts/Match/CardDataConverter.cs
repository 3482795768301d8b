/*
 * Builds a card's name from a type prefix, the owner (Player or Enemy) and the card name, matching
 * the form HeroCard gives itself. Number cards use their first trait and their power instead of a
 * name.
 */
using Cards;
using UnityEngine;

public class CardDataConverter
{
    public static string CardName(CardData cardData)
    {
        string cardNamePrefix = "";
        string owner = cardData.isPlayer ? "Player" : "Enemy";
        string cardName = "";

        switch (cardData.cardType)
        {
            case TypeOfCard.Hero:
                cardNamePrefix = "HeroCard";
                cardName = cardNamePrefix + "_" + owner + "_" + cardData.name;
                break;
            case TypeOfCard.Spell:
                cardNamePrefix = "SpellCard";
                cardName = cardNamePrefix + "_" + owner + "_" + cardData.name;
                break;
            // Needs at least one trait; a type not listed here falls through and returns an empty
            // string.
            case TypeOfCard.Num:
                cardNamePrefix = "NumberCard";
                cardName = cardNamePrefix + "_" + owner + "_" + cardData.trait[0].ToString() + "_" + cardData.power;
                break;
        }

        return cardName;
    }
}

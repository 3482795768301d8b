/*
 * Serializable wrapper that carries a list of CardData as one object.
 */
using System.Collections.Generic;
using UnityEngine;
using Cards;

[System.Serializable]
public class CardDataHolder
{
    public List<CardData> cardData;
}

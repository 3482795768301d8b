/*
 * Card data subtype adding nothing beyond CardData, with an empty parameterless constructor.
 */
using System;
using Cards;
using UnityEngine;

[Serializable]
public class NumberCardData : CardData
{
    public NumberCardData()
    {
    }
}

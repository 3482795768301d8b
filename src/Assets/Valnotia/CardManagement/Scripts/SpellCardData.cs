/*
 * Card data extended with a spell description and a nested spell-kind enum.
 */
using System;
using UnityEngine;
[Serializable]
public class SpellCardData : Cards.CardData
{
    public String spellDescription ;
    public enum SpellCardType
    {
        Burst,Setup,Counter,Continuous
    }
}

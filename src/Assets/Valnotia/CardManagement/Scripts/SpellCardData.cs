using System;
using UnityEngine;
[Serializable]
public class SpellCardData : Cards.CardData
{
    public String spellDescription ;
    public enum MyEnum
    {
        Burst,Setup,Counter,Continuous
    }
}

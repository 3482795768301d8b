/*
 * Serializable spell card definition with a type; its Effect key is simply the card id.
 */
using System;
using UnityEngine;

namespace JALDALIX
{
    [Serializable]
    public class SpellCardData : CardData, ISpellCardData
    {
        [SerializeField] private SpellCardType _type;
        public SpellCardType Type => _type;

        public String Effect => Id;
    }
}

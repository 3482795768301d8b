/*
 * Serializable number card definition holding a short value, one clan and a NumberCardType, each
 * exposed read-only.
 */
using System;
using UnityEngine;

namespace JALDALIX
{
    [Serializable]
    public class NumberCardData : CardData, INumberCardData
    {
        [SerializeField] private short _value;
        [SerializeField] private Clan _clan;
        [SerializeField] private NumberCardType _type;

        public short Value => _value;
        public Clan Clan => _clan;
        public NumberCardType Type => _type;
    }
}

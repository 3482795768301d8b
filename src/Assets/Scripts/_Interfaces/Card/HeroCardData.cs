/*
 * Serializable hero card definition holding an element, a clan array and a level. Its skill keys
 * are derived from the card id.
 */
using System;
using UnityEngine;

namespace JALDALIX
{
    [Serializable]
    public class HeroCardData : CardData, IHeroCardData
    {
        [SerializeField] private Element _element;
        [SerializeField] private Clan[] _clans;
        [SerializeField] private short _level;

        public Element Element => _element;
        public Clan[] Clans => _clans;
        public short Level => _level;
        
        /// <summary>
        /// Skill keys are the id with a prefix; for example, id "h1" gives "main_h1", "sub_h1" and
        /// "ult_h1".
        /// </summary>
        public string MainSkill => "main_" + Id;
        public string SubSkill => "sub_" + Id;
        public string UltimateSkill => "ult_" + Id;
    }
}

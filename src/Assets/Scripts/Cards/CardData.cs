/*
 * Serializable data record for one card, holding fields every card kind shares plus kind-specific
 * ones; the inspector shows power, spell fields or hero skills and health only when cardType
 * matches Num, Spell or Hero.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using EditorAttributes;

namespace Cards
{
    [Serializable]
    public class CardData
    {
        [SerializeField] public TypeOfCard cardType;
        [SerializeField] public List<Trait> trait;
        [SerializeField] public Element element;

        [SerializeField] public string name;
        /// <summary>
        /// Hidden from the inspector yet still serialized, so these values come from code or saved
        /// data.
        /// </summary>
        [SerializeField][HideInInspector] public int id;
        [Space]
        [SerializeField][HideInInspector] public string parentName;
        public bool isPlayer;
        public string userID;


        [Space]
        [SerializeField, ShowField("cardType", TypeOfCard.Num)] public int power;

        [SerializeField, ShowField("cardType", TypeOfCard.Spell)]
        public SpellType spellType;

        [SerializeField, ShowField("cardType", TypeOfCard.Spell), TextArea(2, 3)]
        public string spellSkill;

        [SerializeField, ShowField("cardType", TypeOfCard.Hero), TextArea(2, 3)]
        public string mainSkill, subSkill;

        [SerializeField, ShowField("cardType", TypeOfCard.Hero)]
        public int health;
        
        public List<CardDebuff> cardDebuffList;
    }
}

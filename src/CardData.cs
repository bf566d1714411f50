using System;
using System.Collections.Generic;

namespace Cards
{
    /// <summary>
    /// One card's data; CardManager copies it field by field and it goes over the network as JSON.
    /// </summary>
    [Serializable]
    public class CardData
    {
        public TypeOfCard cardType;
        public List<Trait> trait;
        public Element element;
        public string name;
        public string inGameName;
        public string description;
        public int id;
        public int level;
        // Name of the holder the card was played to, sent so the other side finds its mirror.
        public string parentName;
        public bool isPlayer;
        public string userID;
        public int power;
        public string spellSkill;
        public SpellType spellType;
        public string mainSkill;
        public string subSkill;
        public int health;
        public List<Debuff> cardDebuffList;
        public bool showCancelButton;
        public bool showConfirmButton;
        public bool flipWhenPlayed;
    }

    public enum TypeOfCard
    {
        Hero,
        Spell,
        Num
    }

    public enum Trait
    {
        Human,
        Dragon,
        Fairy,
        Demon
    }

    /// <summary>
    /// Burst spells are played in Battle and act at once; Setup, Continuous and Counter ones in Setup.
    /// </summary>
    public enum SpellType
    {
        Burst,
        Setup,
        Counter,
        Continuous,
        Special
    }

    public enum Element
    {
        Fire,
        Metal,
        Water,
        Tree,
        Earth
    }
}

/*
 * Serializable chest definition: icons, open animation name and open time, plus drop tables. The
 * tables give resource count ranges and card drops with rarity, count range and chance.
 */
using System;
using UnityEngine;

[Serializable]
public class Chest
{
    [Serializable]
    public class DropResourse
    {
        public PlayerInfo.Param     Type;
        /// <summary>
        /// By default each resource entry drops 1 to 2.
        /// </summary>
        public int                  MinCount = 1;
        public int                  MaxCount = 2;
    }

    [Serializable]
    public class DropCard
    {
        public CardName[]        Cards;
        public bool                 AllCards;
        public Card.CardRare        CardRare;
        public int                  MinCount;
        public int                  MaxCount = 1;
        /// <summary>
        /// By default a card entry drops at most one card, with a 0.5 chance.
        /// </summary>
        public float                DropChance = 0.5f;
    }

    public string       Name;
    public int          ID;
    public Sprite       Icon;
    public Sprite       IconSmall;

    public string       OpenAnimationName;

    public DropResourse[] Resourses;
    public DropCard[]     Cards;

    public float        TimeToOpen;
}

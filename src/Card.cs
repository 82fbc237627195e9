/*
 * Serializable card definition. It holds name, ID, description and icon, a type, a rarity, a
 * weapon type, bonuses, and skin texture and object references.
 */
using System;
using UnityEngine;

[Serializable]
public class Card
{
    public enum CardType
    {
        Weapon,
        Bonus,
        Skin
    }

    public enum CardRare
    {
        Simple,
        Rare,
        Epic,
        Legendary
    }

    public string Name;
    public int ID;

    public string Description;

    public Sprite Icon;
    
    public CardType Type;
    
  
    public Weapon.WeaponType WeaponType;
    public Bonus[] Bonuses;
    public CardRare RareType;

    public Texture TankTexture;
    public GameObject[] Object;
    public GameObject[] HungarObject;
    public float Value;
}

/*
 * Serializable pairing of a bonus type with a display name and sprite.
 */
using System;
using UnityEngine;

[Serializable]
public class BonusParamIcon
{
    public Bonus.BonusType  Key;
    public string           Name;
    public Sprite           Value;
}

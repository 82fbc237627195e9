/*
 * Describes one stat bonus as a type, a base value and a per-level increment. It also sorts bonus
 * types into weapon bonuses and other bonuses.
 */
using System;
using UnityEngine;

[Serializable]
public class Bonus
{
    public enum BonusType
    {
        Tank_Speed,
        Tank_Health,
        Tank_Acceleration,
        Tank_AutotargetDistance,

        Weapon_Reload,
        Weapon_Damage,
        Weapon_BulletSpeed,
        Weapon_RotateSpeed,

        MoneyGain,
        ExperienceGain
    }

    public BonusType    Type;
    public float        Value;
    public float        Increment;
    /// <summary>
    /// Only the four Weapon_ types return true. BonusManager uses this to store those bonuses per
    /// weapon place instead of as one total.
    /// </summary>
    public static bool IsWeapon(Bonus.BonusType type)
    {
        switch (type)
        {
            case Bonus.BonusType.Weapon_Reload:
            case Bonus.BonusType.Weapon_Damage:
            case Bonus.BonusType.Weapon_BulletSpeed:
            case Bonus.BonusType.Weapon_RotateSpeed:
                return true;
            default:
                return false;
        }
    }
}

/*
 * Serializable data for tanks: prices, requirements, stats and upgrade tables. RequirementType
 * decides from the player's level or league whether a requirement is met, and builds its localized
 * label.
 */
using System;
using UnityEngine;

[Serializable]
public class TankParams
{
    public int ID;
    public string Name;
    public string Description;
    public int Class;
    public int IdInClass;
    public Price Price;
    /// <summary>
    /// Decides whether the player may get this tank.
    /// </summary>
    public RequirementType Requirements;
    public TankStat[] Params;
    public float Strenght;
    public float Experience;
    public float Coins;
    /// <summary>
    /// A multiplier of 1 leaves prices unchanged.
    /// </summary>
    public float UniquePriceMultiplier = 1;
    public Price[] UpgradePrices;
    /// <summary>
    /// TechnoWindow reads this by a technology's current level as the seconds a delivery takes; a
    /// level past the end counts as 0 seconds.
    /// </summary>
    public float[] UpgradeTimes;
    public Sprite Icon;
    public GameObject Prefab;
    public GameObject HungarPrefab;
}

[Serializable]
public class TankClass
{
    public string Name;
    public Sprite Icon;
}

[Serializable]
public class TankStat
{
    public enum StatType { Damage, ShootSpeed, Health, Speed, Mobility, Defence }

    public StatType Type;
    public float Value;
}

[Serializable]
public class TankStatWithIcon
{
    public TankStat.StatType Type;
    public Sprite Icon;
    public float Value;
}

/// <summary>What a tank or an upgrade asks of the player: a level or a league. A None requirement with a negative value marks what the player cannot get.</summary>
[Serializable]
public class RequirementType
{
    public enum ReqType { None, Level, League }

    public ReqType Type;
    public float Value;

    public bool Avaible
    {
        get
        {
            switch (Type)
            {
                case ReqType.Level:
                    // Compares as floats; for example, Value 5 is met from player level 5 up.
                    return StaticData.PlayerParams.Level >= Value;
                case ReqType.League:
                    return StaticData.PlayerParams.League >= Value;
                default:
                    // With None, a negative Value makes it unavailable; for example, -1 fails, and
                    // 0 or more passes.
                    return Value >= 0;
            }
        }
    }

    public override string ToString()
    {
        switch (Type)
        {
            case ReqType.Level:
                // F0 prints the level with no decimals; for example, 5 gives "5".
                return Localizator.s("Request") + " " + Localizator.s("Lv") + " " + Value.ToString("F0");
            case ReqType.League:
                // The league number is truncated to an int to look up its name.
                return Localizator.s("Request") + " " + Localizator.s(LeagueList.GetLeague((int)Value).Name);
            default:
                return Localizator.s("NotAvaible");
        }
    }
}

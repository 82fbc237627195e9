/*
 * Keeps per-battle float totals keyed by StatType. For currency and resource types, each amount is
 * also passed straight into PlayerInfo, and money amounts are reported to PlayerStatsCounter. The
 * Price overload routes a reward to the matching StatType.
 */
using System;
using System.Collections.Generic;

public class GameStatsCounter
{
    public enum StatType
    {
        VechiclesDestroyed,
        BuildingsDestroyed,
        TreeDestroyed,
        MoneyGain,
        PremiunMoneyGain,
        ExperienceGain,
        FuelGain,
        DuelTanksDestroyed,
        Deaths,
        ShootCount,
        HitCount,
        SniperDamage
    }

    private Dictionary<StatType, float> _stats;
    public GameStatsCounter()
    {
        _stats = new Dictionary<StatType, float>();
        // Casting the index assumes the StatType values run from 0 to n-1 with no gaps. Every key
        // is present from the start, so GetStats and Add always find their entry.
        for (int i = 0; i < Enum.GetValues(typeof(StatType)).Length; i++)
        {
            _stats.Add((StatType)i, 0);
        }
    }

    public float GetStats(StatType type)
    {
        return _stats[type];
    }

    /// <summary>
    /// Returns the dictionary itself, so changes by the caller alter these totals.
    /// </summary>
    public Dictionary<StatType, float> GetAllStats()
    {
        return _stats;
    }

    public void Add(StatType type, float value)
    {
        _stats[type] += value;
        if (type == StatType.MoneyGain)
        {
            PlayerInfo.Add(PlayerInfo.Param.Money, value);
            PlayerStatsCounter.AddStat(PlayerStatsCounter.StatType.MoneyGain, value);
        }
        else if (type == StatType.PremiunMoneyGain)
        {
            PlayerInfo.Add(PlayerInfo.Param.PremiumMoney, value);
            PlayerStatsCounter.AddStat(PlayerStatsCounter.StatType.PremiumMoneyGain, value);
        }
        else if (type == StatType.ExperienceGain)
        {
            PlayerInfo.Add(PlayerInfo.Param.Experience, value);
        }
        else if (type == StatType.FuelGain)
        {
            PlayerInfo.Add(PlayerInfo.Param.Fuel, value);
        }
    }

    /// <summary>
    /// Handles only Money, PremiumMoney and Experience rewards; other types add nothing. Fuel is
    /// reachable only through the StatType overload.
    /// </summary>
    public void Add(Price reward)
    {
        if (reward.Type == PlayerInfo.Param.Money)
        {
            Add(StatType.MoneyGain, reward.Value);
        }
        else if (reward.Type == PlayerInfo.Param.PremiumMoney)
        {
            Add(StatType.PremiunMoneyGain, reward.Value);
        }
        else if (reward.Type == PlayerInfo.Param.Experience)
        {
            Add(StatType.ExperienceGain, reward.Value);
        }
    }
}

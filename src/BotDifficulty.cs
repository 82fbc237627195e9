using System.Collections.Generic;
using System.Linq;
using Dordevel;
using UnityEngine;

public class BotDifficultyParams
{
    /// <summary>Above zero the bot is harder than the base, below zero easier.</summary>
    public float Difficulty;
    public float Strenght;
    /// <summary>The strongest bot of the battle, which picks its tank by class.</summary>
    public bool Alpha;
}

[System.Serializable]
public class BotStrenght
{
    public enum BotBehaviorType { Agressive, Fearful }

    public float Min;
    public float Max;
    public float AdditionValue;
}

/// <summary>
/// Bot difficulty that follows the player's recent battles: a player who kills more than dies gets
/// harder and stronger bots, one who dies more gets easier ones. The first battles are easy.
/// </summary>
public static class BotDifficulty
{
    private const string HistoryKey = "BotDifficulty_history";
    private const int HistoryLength = 5;
    private const int StarterBattles = 3;

    private static List<int> History
    {
        get { return SavePrefs.Get(HistoryKey, new List<int>(), true); }
    }

    public static bool IsStarterBattle()
    {
        return PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.DeathMatchStart) <= StarterBattles;
    }

    /// <summary>The kills less the deaths of the last battles, scaled to -0.2 .. 0.2; easier in the first battles.</summary>
    public static float GetBaseDifficulty()
    {
        if (IsStarterBattle()) return -0.15f;
        var history = History;
        if (history.Count == 0) return 0;
        return Mathf.Clamp((float)history.Average() / 10f, -0.2f, 0.2f);
    }

    /// <summary>0 .. 1: how hard this battle is, 0.5 for an even one.</summary>
    public static float GetBattleCoef()
    {
        return Mathf.Clamp01(0.5f + GetBaseDifficulty() * 2.5f);
    }

    public static float GetBaseStrenght()
    {
        int tank = StaticData.PlayerParams.TankID;
        return Utils.CalcTankStrenght(tank, StaticData.Technologies[tank]) * (1 + GetBaseDifficulty());
    }

    public static float GetHealth(float difficulty)
    {
        return Mathf.Max(0.3f, 1 + difficulty);
    }

    public static float GetDamage(float difficulty)
    {
        return Mathf.Max(0.3f, 1 + difficulty);
    }

    /// <summary>How slow and scattered the bot shoots: 0 for the hardest bots, up to 0.5 for the easiest.</summary>
    public static float GetDuelistDufficultyValue(float difficulty)
    {
        return Mathf.Clamp(0.2f - difficulty, 0, 0.5f);
    }

    public static List<BotDifficultyParams> InitializeBotDifficulty(int count)
    {
        var result = new List<BotDifficultyParams>();
        float baseDifficulty = GetBaseDifficulty();
        float baseStrenght = GetBaseStrenght();
        for (int i = 0; i < count; i++)
        {
            float spread = count > 1 ? (i / (float)(count - 1) - 0.5f) * 0.2f : 0;
            result.Add(new BotDifficultyParams
            {
                Difficulty = baseDifficulty + spread,
                Strenght = baseStrenght * (1 + spread),
                Alpha = i == count - 1 && baseDifficulty > 0.1f
            });
        }
        return result;
    }

    public static void UpdateMatchHistory(int kills, int deaths)
    {
        var history = History;
        history.Add(kills - deaths);
        while (history.Count > HistoryLength) history.RemoveAt(0);
        SavePrefs.Set(HistoryKey, history, true);
    }
}

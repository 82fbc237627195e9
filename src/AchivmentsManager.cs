using System.Collections.Generic;
using Dordevel;

/// <summary>The player's achievements: each one is reached once, saved and reported.</summary>
public static class AchivmentsManager
{
    public class Achivment
    {
        public enum AchivmentType { BuyTank, FirstBlood, Immortal, Upgrades }
    }

    public static bool IsDone(Achivment.AchivmentType type)
    {
        return SavePrefs.HasKey("Achivment_" + type, true);
    }

    public static void RefreshAchivment(Achivment.AchivmentType type)
    {
        if (IsDone(type)) return;
        SavePrefs.SetInt("Achivment_" + type, 1, true);
        Amplitude.Instance.logEvent("achivment", new Dictionary<string, object> { { "type", type.ToString() } });
    }

    /// <summary>Called when an upgrade is installed: reached when one technology of the tank is at its top level.</summary>
    public static void UpgradesChanged()
    {
        var tank = TankParamsList.GetTank(StaticData.PlayerParams.TankID);
        var levels = StaticData.Technologies[StaticData.PlayerParams.TankID];
        var technologies = TechnologiesList.Instance.Technologies;
        for (int i = 0; i < technologies.Length && i < levels.Length; i++)
            if (levels[i] >= technologies[i].TankClass[tank.Class].Levels.Length)
                RefreshAchivment(Achivment.AchivmentType.Upgrades);
    }
}

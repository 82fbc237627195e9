using System;
using Dordevel;

/// <summary>Fuel comes back by itself: one unit every RestoreSeconds, up to MaxFuel.</summary>
public static class FuelController
{
    public const int MaxFuel = 12;
    public const int RestoreSeconds = 600;

    private const string LastKey = "FuelController_last";

    /// <summary>Adds the units that the time since the last count has restored.</summary>
    private static void Restore()
    {
        long now = SynchronizedTime.Time.Ticks;
        long last = SavePrefs.Get<long>(LastKey, now, true);
        float fuel = PlayerInfo.Get(PlayerInfo.Param.Fuel);
        if (fuel >= MaxFuel)
        {
            SavePrefs.Set<long>(LastKey, now, true);
            return;
        }
        int units = (int)(TimeSpan.FromTicks(now - last).TotalSeconds / RestoreSeconds);
        if (units > 0)
        {
            PlayerInfo.Add(PlayerInfo.Param.Fuel, Math.Min(units, MaxFuel - fuel));
            last += TimeSpan.FromSeconds(units * RestoreSeconds).Ticks;
        }
        SavePrefs.Set<long>(LastKey, last, true);
    }

    public static int SecondsToNextFuel()
    {
        Restore();
        long last = SavePrefs.Get<long>(LastKey, SynchronizedTime.Time.Ticks, true);
        return Math.Max(0, RestoreSeconds - (int)TimeSpan.FromTicks(SynchronizedTime.Time.Ticks - last).TotalSeconds);
    }

    /// <summary>Adds fuel up to a full tank.</summary>
    public static void AddFuel(int value)
    {
        Restore();
        PlayerInfo.Add(PlayerInfo.Param.Fuel, Math.Max(0, Math.Min(value, MaxFuel - PlayerInfo.Get(PlayerInfo.Param.Fuel))));
        StaticData.Save();
    }
}

using System;
using Dordevel;

/// <summary>The game's clock: the device's UTC time, never earlier than the last time saved, so that setting the device clock back gains nothing.</summary>
public static class SynchronizedTime
{
    private static DateTime lastSaved;

    public static bool Initialized { get; private set; }

    public static DateTime Time
    {
        get
        {
            DateTime now = DateTime.UtcNow;
            return now > lastSaved ? now : lastSaved;
        }
    }

    public static void Init()
    {
        lastSaved = new DateTime(SavePrefs.Get<long>("SynchronizedTime", 0, true), DateTimeKind.Utc);
        Initialized = true;
    }

    public static void Save()
    {
        lastSaved = Time;
        SavePrefs.Set<long>("SynchronizedTime", lastSaved.Ticks, true);
    }
}

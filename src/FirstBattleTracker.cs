/*
 * Times the first battle with real time, which game pauses and time scale do not affect, and logs
 * its start and its whole-second length.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>Measures the player's first real battle and reports its length.</summary>
public static class FirstBattleTracker
{
    /// <summary>
    /// -1 means no battle is being timed.
    /// </summary>
    private static float startTime = -1;

    public static void StartTracker()
    {
        startTime = Time.realtimeSinceStartup;
        Amplitude.Instance.logEvent("first_battle_start");
    }

    public static void StopTracker()
    {
        // Without a matching start nothing is logged, and the reset makes a second stop do
        // nothing.
        if (startTime < 0) return;
        Amplitude.Instance.logEvent("first_battle_end", new Dictionary<string, object> { { "seconds", (int)(Time.realtimeSinceStartup - startTime) } });
        startTime = -1;
    }
}

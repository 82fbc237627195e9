using System;
using UnityEngine;

/// <summary>The names, regions and tanks of the players that bots play as when the server gives none, read from Resources/TankDuelistNames.txt.</summary>
public class TankDuelistNames
{
    [Serializable]
    private class Data
    {
        public PlayerParams[] Players;
    }

    private static TankDuelistNames instant;

    public PlayerParams[] FakePlayerParams;

    public static TankDuelistNames Instant
    {
        get
        {
            if (instant == null)
                instant = new TankDuelistNames { FakePlayerParams = JsonUtility.FromJson<Data>(Resources.Load<TextAsset>("TankDuelistNames").text).Players };
            return instant;
        }
    }
}

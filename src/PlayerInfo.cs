/*
 * Keeps the player's resources in a dictionary that loads from SavePrefs on first use and writes
 * back on every change. Set raises an event, and for experience it first turns full levels into
 * level rises, so the stored experience is what remains toward the next level.
 */
using System;
using System.Collections.Generic;
using Dordevel;
using UnityEngine;

/// <summary>The player's money, crystals, fuel, experience in the current level and tokens, kept encrypted in SavePrefs. Experience that fills a level raises the player's level.</summary>
public static class PlayerInfo
{
    public enum Param { Money, PremiumMoney, Fuel, Experience, DeathmatchToken }

    /// <summary>
    /// Raised after each Set, with the param and its new value.
    /// </summary>
    public static Event<Param, float> OnParamChanged = new Event<Param, float>();
    public static Dictionary<Param, Sprite> ParamIcon = new Dictionary<Param, Sprite>();

    /// <summary>
    /// Used only when SavePrefs has no saved value yet.
    /// </summary>
    private static readonly Dictionary<Param, float> defaults = new Dictionary<Param, float>
    {
        { Param.Money, 1000 }, { Param.PremiumMoney, 10 }, { Param.Fuel, 20 }, { Param.Experience, 0 }, { Param.DeathmatchToken, 0 }
    };
    private static Dictionary<Param, float> values;

    public static void Init()
    {
        values = new Dictionary<Param, float>();
        foreach (Param p in Enum.GetValues(typeof(Param)))
        {
            // Each param also gets its icon from Sprites/Params/<param name>; a missing sprite is
            // stored as null.
            values[p] = SavePrefs.GetFloat("PlayerInfo_" + p, defaults[p], true);
            ParamIcon[p] = Resources.Load<Sprite>("Sprites/Params/" + p);
        }
    }

    public static float Get(Param param)
    {
        if (values == null) Init();
        return values[param];
    }

    public static void Set(Param param, float value)
    {
        if (values == null) Init();
        values[param] = value;
        // Levels are taken before saving, so the saved and announced experience is what remains.
        if (param == Param.Experience) LevelUp();
        SavePrefs.SetFloat("PlayerInfo_" + param, values[param], true);
        OnParamChanged.Invoke(param, values[param]);
    }

    public static void Add(Param param, float value)
    {
        Set(param, Get(param) + value);
    }

    public static void Add(Price price)
    {
        Add(price.Type, price.Value);
    }

    public static bool Check(Price price)
    {
        // True when the balance is at least the price, equal included.
        return Get(price.Type) >= price.Value;
    }

    public static bool Check(Param param, int value)
    {
        return Get(param) >= value;
    }

    private static void LevelUp()
    {
        // Without player params no level is taken and the full experience is kept.
        if (StaticData.PlayerParams == null) return;
        float need = Constants.ExpToLevel(StaticData.PlayerParams.Level + 1);
        bool changed = false;
        // Repeats while experience covers the next level. If the next two levels each need 100,
        // then 250 gives two levels and leaves 50. A need of 0 or less stops the loop.
        while (need > 0 && values[Param.Experience] >= need)
        {
            values[Param.Experience] -= need;
            StaticData.PlayerParams.Level++;
            need = Constants.ExpToLevel(StaticData.PlayerParams.Level + 1);
            changed = true;
        }
        if (changed) AmplitudeParams.RefreshLevel();
    }
}

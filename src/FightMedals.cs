/*
 * Counts the medals of one battle in a static dictionary and shows each one as a fight message
 * with its value. After the battle the counts are added to the saved totals and sent to analytics,
 * and Clear resets them for the next battle. FightMedalsCounter separately maps each target to the
 * object that last killed it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dordevel;
using UnityEngine;

/// <summary>The medals of a battle (ram and sniper kills), counted and shown as they are earned; pickups show their value the same way.</summary>
public static class FightMedals
{
    public enum MedalType { None, RamKill, SniperKill }

    /// <summary>
    /// Per-battle counts by medal type; they stay until Clear, so every battle needs a Clear before
    /// it starts.
    /// </summary>
    private static readonly Dictionary<MedalType, int> counter = new Dictionary<MedalType, int>();
    private static Dictionary<MedalType, Sprite> sprites;

    public static void Show(MedalType type, string value)
    {
        // None is neither counted nor shown.
        if (type == MedalType.None) return;
        // A type's first medal starts its count at 1, and later medals add one each.
        counter[type] = (counter.ContainsKey(type) ? counter[type] : 0) + 1;
        FightUI.FightMessages.Show(Localizator.s(type.ToString()) + " +" + value);
    }

    public static void Show(CollectableItem.CollectableType type, string value)
    {
        FightUI.FightMessages.Show(Localizator.s(type.ToString()) + " +" + value);
    }

    public static void Clear()
    {
        counter.Clear();
    }

    public static Dictionary<MedalType, int> GetMedalsCounter()
    {
        // Returns a copy, so callers can change it without touching the counts.
        return new Dictionary<MedalType, int>(counter);
    }

    public static Dictionary<MedalType, Sprite> GetMedalsSprite()
    {
        // Loaded once and cached, with one sprite for each enum value, None included, from
        // Sprites/Medals/<type name>.
        if (sprites == null)
        {
            sprites = new Dictionary<MedalType, Sprite>();
            foreach (MedalType type in Enum.GetValues(typeof(MedalType)))
                sprites[type] = Resources.Load<Sprite>("Sprites/Medals/" + type);
        }
        return sprites;
    }

    /// <summary>Adds the battle's medals to the player's totals.</summary>
    public static void WriteMedalsToStat()
    {
        // Adds to the stored totals without clearing the counter, so a second call before Clear
        // adds the same medals again.
        foreach (var pair in counter)
            SavePrefs.SetInt("Medals_" + pair.Key, SavePrefs.GetInt("Medals_" + pair.Key, 0, true) + pair.Value, true);
    }

    public static void SendBattleAnalitic(string result)
    {
        var data = new Dictionary<string, object> { { "result", result } };
        // Each medal type earned becomes a key next to "result"; a type that has no medals gets no
        // key.
        foreach (var pair in counter) data[pair.Key.ToString()] = pair.Value;
        Amplitude.Instance.logEvent("battle_medals", data);
    }
}

/// <summary>Remembers who killed whom in the battle.</summary>
public static class FightMedalsCounter
{
    private static readonly Dictionary<MapActiveObject, MapActiveObject> killers = new Dictionary<MapActiveObject, MapActiveObject>();

    public static void Init(MapActiveObject[] targets)
    {
        // Null targets are skipped, and a target already present keeps its recorded killer.
        foreach (var target in targets)
            if (target != null && !killers.ContainsKey(target)) killers[target] = null;
    }

    public static void AddKill(MapActiveObject sender, MapActiveObject target)
    {
        // A later kill of the same target replaces the earlier killer.
        if (target != null) killers[target] = sender;
    }

    public static MapActiveObject KilledBy(MapActiveObject target)
    {
        MapActiveObject killer;
        // A null target, or one that was never recorded, gives null.
        return target != null && killers.TryGetValue(target, out killer) ? killer : null;
    }

    public static void Clear()
    {
        killers.Clear();
    }
}

/*
 * Keeps lifetime statistics in two dictionaries loaded from SavePrefs on first use. AddStat and
 * DestroyObject change only these in-memory values, and Save writes them back, so anything counted
 * after the last Save is not saved.
 */
using System;
using System.Collections.Generic;
using Dordevel;

/// <summary>The player's lifetime statistics, kept in SavePrefs: shots, hits, pickups, battles, kills and deaths, gains, and the objects destroyed by type.</summary>
public static class PlayerStatsCounter
{
    public enum StatType { BulletHit, BulletShot, CollectCoin, CollectDiamond, CollectFuel, CollectHealth, Death, DeathMatchKill, DeathMatchStart, DeathMatchWon, MoneyGain, PremiumMoneyGain }

    public enum EnemyType { Tank, Building, Vehicle, Tree }

    private static Dictionary<StatType, float> stats;
    private static Dictionary<EnemyType, float> destroyed;

    public static void Init()
    {
        // Both dictionaries are built together, so after Init neither one is null.
        stats = new Dictionary<StatType, float>();
        foreach (StatType type in Enum.GetValues(typeof(StatType)))
            stats[type] = SavePrefs.GetFloat("PlayerStats_" + type, 0, true);
        destroyed = new Dictionary<EnemyType, float>();
        foreach (EnemyType type in Enum.GetValues(typeof(EnemyType)))
            destroyed[type] = SavePrefs.GetFloat("PlayerStats_Destroyed_" + type, 0, true);
    }

    public static float GetStat(StatType type)
    {
        if (stats == null) Init();
        return stats[type];
    }

    public static void AddStat(StatType type, float value)
    {
        if (stats == null) Init();
        // Only the in-memory value changes, and only Save makes it last.
        stats[type] += value;
    }

    public static float GetDestroyed(EnemyType type)
    {
        if (destroyed == null) Init();
        return destroyed[type];
    }

    /// <summary>Counts the player's death, or what the player destroyed.</summary>
    public static void DestroyObject(DestroybleObject destroyedObject, DestroybleObject sender, Weapon.WeaponType weaponType)
    {
        if (destroyedObject == null) return;
        // The player's own death counts as a death and nothing else.
        if (destroyedObject.Type == DestroybleObject.ObjectType.CurrentPlayer)
        {
            AddStat(StatType.Death, 1);
            return;
        }
        // Destructions count only when the player caused them.
        if (sender == null || sender.Type != DestroybleObject.ObjectType.CurrentPlayer) return;
        if (destroyed == null) Init();
        switch (destroyedObject.Type)
        {
            case DestroybleObject.ObjectType.Building:
                destroyed[EnemyType.Building]++;
                break;
            case DestroybleObject.ObjectType.Tree:
                destroyed[EnemyType.Tree]++;
                break;
            default:
                // Any other type is a Tank if it is a MapActiveObject but not a Vehicle, and a
                // Vehicle otherwise.
                destroyed[destroyedObject is MapActiveObject && !(destroyedObject is Vehicle) ? EnemyType.Tank : EnemyType.Vehicle]++;
                break;
        }
    }

    public static void Save()
    {
        // Before any Init there is nothing to write.
        if (stats == null) return;
        foreach (var pair in stats) SavePrefs.SetFloat("PlayerStats_" + pair.Key, pair.Value, true);
        foreach (var pair in destroyed) SavePrefs.SetFloat("PlayerStats_Destroyed_" + pair.Key, pair.Value, true);
    }
}

/*
 * Loads the weapons once from a JSON text asset into a dictionary keyed by weapon type. Lookups
 * load the table first if needed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>The weapons by type, read from Resources/WeaponList.txt.</summary>
public static class WeaponList
{
    [Serializable]
    private class Data
    {
        public Weapon[] Weapons;
    }

    public static Dictionary<Weapon.WeaponType, Weapon> Items { get; private set; }

    public static void Init()
    {
        if (Items != null) return;
        Items = new Dictionary<Weapon.WeaponType, Weapon>();
        foreach (var weapon in JsonUtility.FromJson<Data>(Resources.Load<TextAsset>("WeaponList").text).Weapons)
            Items[weapon.Type] = weapon;
    }

    public static Weapon.WeaponPlace WeaponPlace(Weapon.WeaponType type)
    {
        Init();
        // An unlisted type throws KeyNotFoundException.
        return Items[type].Place;
    }
}

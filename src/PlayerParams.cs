/*
 * Holds the player's profile, writes it as JSON with JsonUtility and rebuilds it from JSON,
 * repairing weak values on load.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class PlayerParams
{
    public string Name;
    public int Level;
    public string Region;
    public List<int> EquipedCards;
    public int TankID;
    public int League;
    public string Clan;
    public string ClanName;

    #region Init
    public PlayerParams()
    {
        Name = string.Empty;
        Region = string.Empty;
        Level = 1;
        TankID = 0;
        EquipedCards = new List<int> { 0, 1 };
        League = 0;
        Clan = null;
        ClanName = null;
    }

    /// <summary>
    /// Chains to the parameterless constructor first so that defaults exist, then parses the JSON
    /// into a temporary object and copies its fields across.
    /// </summary>
    public PlayerParams(string data) : this()
    {
        PlayerParams _params = JsonUtility.FromJson<PlayerParams>(data);

        Name = _params.Name;
        Level = _params.Level;
        Region = _params.Region;
        TankID = _params.TankID;
        League = _params.League;
        Clan = _params.Clan;
        ClanName = _params.ClanName;

        // Keeps the default card list {0, 1} unless the loaded list has at least two entries.
        if (_params.EquipedCards != null && _params.EquipedCards.Count >= 2)
            EquipedCards = _params.EquipedCards;

        if (Level < 1)
            Level = 1;
    } 
    #endregion

    /// <summary>
    /// StaticData.Save stores this JSON under PlayerParams_str, and the string constructor reads it
    /// back.
    /// </summary>
    public string ToString()
    {
        return JsonUtility.ToJson(this);
    }
}

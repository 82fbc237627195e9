/*
 * Holds the mission definitions and loads the list once from the MissionData text asset as JSON.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Mission
{
    public enum MissionType { Deathmatch, TeamDeathmatch }

    [Serializable]
    public class RewardChest
    {
        public float Chance;
        /// <summary>
        /// Each chest comes with its own chance value.
        /// </summary>
        public ChestName Chest;
    }

    public int ID;
    public string Name;
    public string MusicName;
    public MissionType Type;
    public int FuelCost;
    public string LevelName;
    public float Value;
    public Texture2D ColorCorrect;
    public float BonusRewardCoef;
    public RewardChest[] RewardChests;
}

/// <summary>The missions, read from Resources/MissionData.txt; a mission's ID is its index.</summary>
public static class MissionData
{
    /// <summary>
    /// JsonUtility needs an object at the top level, so the list sits inside this wrapper.
    /// </summary>
    [Serializable]
    private class Data
    {
        public List<Mission> Missions;
    }

    /// <summary>
    /// Null until Init runs, so Init has to come before any code that reads Missions.
    /// </summary>
    public static List<Mission> Missions { get; private set; }

    public static void Init()
    {
        // Later calls keep the list that is already loaded.
        if (Missions != null) return;
        Missions = JsonUtility.FromJson<Data>(Resources.Load<TextAsset>("MissionData").text).Missions;
    }
}

/*
 * Loads the game's lookup tables from Resources: flags by region, plus ranks, leagues, camouflages
 * and decals read from JSON text assets on first use and kept in static fields. It also makes
 * random guest names. Each JSON list is parsed once, and later calls reuse the cached array or
 * dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>The flags by region, from Resources/Sprites/Flags/&lt;region&gt;.</summary>
public static class CountryFlagsList
{
    private static readonly Dictionary<SystemLanguage, string> countries = new Dictionary<SystemLanguage, string>
    {
        { SystemLanguage.Russian, "ru" }, { SystemLanguage.English, "us" }, { SystemLanguage.German, "de" }, { SystemLanguage.French, "fr" },
        { SystemLanguage.Spanish, "es" }, { SystemLanguage.Italian, "it" }, { SystemLanguage.Portuguese, "br" }, { SystemLanguage.Ukrainian, "ua" },
        { SystemLanguage.Polish, "pl" }, { SystemLanguage.Turkish, "tr" }, { SystemLanguage.Japanese, "jp" }, { SystemLanguage.Chinese, "cn" },
        { SystemLanguage.Korean, "kr" }
    };

    public static string[] Regions
    {
        get { return countries.Values.ToArray(); }
    }

    public static Sprite GetFlag(string region)
    {
        if (string.IsNullOrEmpty(region)) return null;
        // The region is lower-cased to match the sprite file names, so "RU" and "ru" load the same
        // flag.
        return Resources.Load<Sprite>("Sprites/Flags/" + region.ToLower());
    }

    public static string GetCountryByLang(SystemLanguage language)
    {
        string country;
        // A language with no entry falls back to the us flag.
        return countries.TryGetValue(language, out country) ? country : "us";
    }
}

[Serializable]
public class RankInfo
{
    public string Name;
    public int Level;
    public Sprite Icon;
}

/// <summary>The military ranks by level, from Resources/RankList.txt: a player has the highest rank whose level he has reached.</summary>
public static class RankList
{
    [Serializable]
    private class Data
    {
        public RankInfo[] Ranks;
    }

    private static RankInfo[] ranks;

    public static RankInfo GetRankInfo(int level)
    {
        // The ranks are sorted by level once, so the last rank at or below a level is the highest
        // one reached; for level 7, with ranks at 1, 5 and 10, that is the rank at 5.
        if (ranks == null) ranks = JsonUtility.FromJson<Data>(Resources.Load<TextAsset>("RankList").text).Ranks.OrderBy(x => x.Level).ToArray();
        // A level below every rank gets the lowest rank instead of null.
        return ranks.LastOrDefault(x => x.Level <= level) ?? ranks[0];
    }
}

[Serializable]
public class LeagueInfo
{
    public string Name;
    public Sprite Icon;
    /// <summary>The rewards of the week's end by place group: 0 for the relegated, 1 for those who stay, 2 for the promoted.</summary>
    public RewardGroup[] Rewards;

    [Serializable]
    public class RewardGroup
    {
        public Price[] Prices;
    }
}

/// <summary>The week leagues, from Resources/LeagueList.txt.</summary>
public static class LeagueList
{
    [Serializable]
    private class Data
    {
        public LeagueInfo[] Leagues;
    }

    private static LeagueInfo[] leagues;

    private static LeagueInfo[] Leagues
    {
        get { return leagues ?? (leagues = JsonUtility.FromJson<Data>(Resources.Load<TextAsset>("LeagueList").text).Leagues); }
    }

    public static LeagueInfo GetLeague(int league)
    {
        // Out-of-range league numbers are clamped, so -1 gives the first league and any number
        // past the end gives the last.
        return Leagues[Mathf.Clamp(league, 0, Leagues.Length - 1)];
    }

    public static int GetLeagueCount()
    {
        return Leagues.Length;
    }

    public static Price[] GetRewards(int league, int index)
    {
        var rewards = GetLeague(league).Rewards;
        // A place group the league lacks gives an empty reward list instead of an error.
        return index >= 0 && index < rewards.Length ? rewards[index].Prices : new Price[0];
    }
}

[Serializable]
public class SkinInfo
{
    public int ID;
    public string Name;
    public int SortOrder;
    public Price Price;
    public Texture Texture;
}

/// <summary>The camouflages, from Resources/CamouflageList.txt; camouflage 0 is the standard one.</summary>
public static class CamouflageList
{
    [Serializable]
    private class Data
    {
        public SkinInfo[] Camouflages;
    }

    private static Dictionary<int, SkinInfo> camouflages;

    public static Dictionary<int, SkinInfo> Camouflages
    {
        // Keyed by ID; ToDictionary throws if two camouflages share an ID.
        get { return camouflages ?? (camouflages = JsonUtility.FromJson<Data>(Resources.Load<TextAsset>("CamouflageList").text).Camouflages.ToDictionary(x => x.ID)); }
    }

    public static Texture TutorialCamouflage
    {
        // This texture is loaded on each access rather than cached.
        get { return Resources.Load<Texture>("Textures/Camouflages/Tutorial"); }
    }
}

/// <summary>The decals, from Resources/DecalsList.txt.</summary>
public static class DecalsList
{
    [Serializable]
    private class Data
    {
        public SkinInfo[] Decals;
    }

    private static Dictionary<int, SkinInfo> decals;

    public static Dictionary<int, SkinInfo> Decals
    {
        get { return decals ?? (decals = JsonUtility.FromJson<Data>(Resources.Load<TextAsset>("DecalsList").text).Decals.ToDictionary(x => x.ID)); }
    }
}

/// <summary>Random player names for a player who has not signed in.</summary>
public static class NameGenerator
{
    private static readonly string[] first = { "Iron", "Steel", "Rapid", "Silent", "Red", "Grey", "Brave", "Wild", "Heavy", "Swift" };
    private static readonly string[] second = { "Wolf", "Hawk", "Bear", "Tiger", "Fox", "Rhino", "Viper", "Eagle", "Storm", "Hammer" };

    public static string GetName()
    {
        // The integer Range leaves out its upper bound, so a name is one word from each list and a
        // number from 10 to 99, such as IronWolf42.
        return first[UnityEngine.Random.Range(0, first.Length)] + second[UnityEngine.Random.Range(0, second.Length)] + UnityEngine.Random.Range(10, 100);
    }
}

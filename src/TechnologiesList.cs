/*
 * Holds the technology upgrade tables as a Resources asset and refreshes them the same way as the
 * tank catalogue. Init loads the asset, swaps in an encrypted PlayerPrefs copy when its version is
 * higher, then runs LoadFromGD on a persistent helper object. Parser rewrites the per-class level
 * stats from the downloaded sheet, growing level arrays where the sheet has more levels. It then
 * fills gaps in requirement values and saves the result. In Technology, each entry has an array
 * indexed by tank class, and each element holds levels with their stats and requirement.
 */
using System.Collections.Generic;
using System;
using System.Globalization;
using UnityEngine;
using Dordevel;
using System.Collections;

[CreateAssetMenu(fileName = "Assets/Resources/TechnologiesList", menuName = "GameConfigs/Base/TechnologiesList", order = 1)]
public class TechnologiesList : ScriptableObject
{
    /// <summary>
    /// Compared as a float with the cached and downloaded versions.
    /// </summary>
    public string Version = "0";

    const string googleDocsUrl = "https://docs.google.com/spreadsheets/d/e/YOUR_TECHNOLOGIES_SPREADSHEET_ID/pub?gid=0&single=true&output=tsv";
    public Technology[] Technologies;
    public Sprite[] LevelIcons;
    /// <summary>
    /// Hosts the download coroutine; destroyed at the end of Parser or when the download fails.
    /// </summary>
    EmptyBehaviour loadObject;
    static TechnologiesList instance;

    public static TechnologiesList Instance
    {
        get
        {
            // Every access goes through Init, which returns at once after the first load.
            Init();
            return instance;
        }
    }

    static void Init()
    {
        if (instance != null)//ок, загружено
        {
            return;
        }
        instance = Resources.Load<TechnologiesList>("TechnologiesList");
        try
        {
            // Cached tables are used only when their stored version is strictly above the asset's;
            // the version is raised even if the data key is absent.
            if (PlayerPrefs.HasKey("TechnologiesListVersion") &&
                Convert.ToSingle(instance.Version, CultureInfo.InvariantCulture) < Convert.ToSingle(PlayerPrefs.GetString("TechnologiesListVersion"), CultureInfo.InvariantCulture))
            {
                string key = SavePrefs.SHA1("TechnologiesList");
                if (PlayerPrefs.HasKey(key))
                {
                    instance.Technologies = SavePrefs.DeserializeFromBytes<Technology[]>(SavePrefs.DecryptByRijndael(SavePrefs.ConvertFromHex(PlayerPrefs.GetString(key))));
                }
                instance.Version = PlayerPrefs.GetString("TechnologiesListVersion");
            }
        }
        catch (Exception)
        {
        }
        try
        {
            // The download starts on the first load whether or not cached data was applied. A
            // failure in either block is swallowed, so the tables already loaded remain.
            instance.loadObject = new GameObject("loadObject").AddComponent<EmptyBehaviour>();
            DontDestroyOnLoad(instance.loadObject.gameObject);
            instance.loadObject.StartCoroutine(LoadFromGD());
        }
        catch (Exception)
        {
        }
    }

    static void DestroyLoadObject()
    {
        if (instance != null && instance.loadObject != null)
        {
            GameObject.Destroy(instance.loadObject.gameObject);
        }
    }

    /// <summary>
    /// Polls per frame for at most 5 seconds; on timeout or error it logs, removes the helper and
    /// stops, keeping the current tables.
    /// </summary>
    static IEnumerator LoadFromGD()
    {
        WWW www = new WWW(googleDocsUrl);
        DateTime startTime = DateTime.Now;
        while (!www.isDone && (DateTime.Now - startTime).TotalSeconds < 5)
        {
            yield return null;
        }
        if (!www.isDone || www.error != null)
        {
            // Handle Fail
            Debug.Log("Technologies LoadFromGD request error");
            Debug.Log(www.error);
            www.Dispose();
            DestroyLoadObject();
            yield break;
        }

        Parser(www.text);
        www.Dispose();
    }

    /// <summary>
    /// Blocking variant: spins without yielding for up to 5 seconds before the same check and
    /// parse.
    /// </summary>
    static void LoadFromGDSimple()
    {
        WWW www = new WWW(googleDocsUrl);
        DateTime startTime = DateTime.Now;
        while (!www.isDone && (DateTime.Now - startTime).TotalSeconds < 5)
        {

        }
        if (!www.isDone || www.error != null)
        {
            // Handle Fail
            Debug.Log("Technologies LoadFromGD request error");
            Debug.Log(www.error);
            www.Dispose();
            DestroyLoadObject();
            return;
        }

        Parser(www.text);
        www.Dispose();
    }

    /// <summary>
    /// Two passes, as in the tank parser. The first takes the first "version" row and throws on a
    /// missing or lower one. In the second, each "class" row sets the tank-class index used by
    /// every stat row after it, and each stat row holds one value per level from column 1 on. Any
    /// exception stops parsing and saving but keeps edits already made in memory; the helper is
    /// destroyed either way.
    /// </summary>
    static void Parser(string handlerText)
    {
        try
        {
            int tClass = 0;
            string[] rows = handlerText.Split('\n');
            string version = null;
            for (int i = 0; i < rows.Length; i++)
            {
                string[] rowValues = rows[i].Split('\t');
                if (rowValues.Length < 1 || string.IsNullOrEmpty(rowValues[0]))
                {
                    continue;
                }
                if (rowValues[0].ToLower() == "version")
                {
                    if (rowValues.Length < 2 || string.IsNullOrEmpty(rowValues[1]) || rowValues[1] == "\r")
                    {
                        break;
                    }
                    version = rowValues[1];
                    break;
                }
            }

            // An equal version is parsed again.
            if (version == null || Convert.ToSingle(version, CultureInfo.InvariantCulture) < Convert.ToSingle(instance.Version, CultureInfo.InvariantCulture))
            {
                throw new ArgumentException("version from GD is not correct");
            }

            for (int i = 0; i < rows.Length; i++)
            {
                string[] rowValues = rows[i].Split('\t');
                if (rowValues.Length < 1 || string.IsNullOrEmpty(rowValues[0]))
                {
                    continue;
                }
                float[] valuesFloat = null;
                Technology tech = null;
                TankStat.StatType sType = TankStat.StatType.Damage;
                // Slot in each level's TankStats array that this row writes: 0 for the main stat,
                // 1 for the secondary speed row.
                int additionInArray = 0;
                bool complete = false;
                switch (rowValues[0].ToLower())
                {
                    case "class":
                        // Integer index into each technology's TankClass array; rows before the
                        // first "class" row go to class 0.
                        tClass = Convert.ToInt32(rowValues[1]);
                        break;
                    case "урон, ед":
                        // Nonzero values are stored minus 1: a cell of 1.15 becomes 0.15, which
                        // TankParamsManager adds to the tank's base of 1 to give 1.15. Zero cells
                        // stay 0.
                        valuesFloat = GetFloatValuesFromRow(rowValues);
                        tech = GetTechnology(Technology.Type.Gun);
                        // Grows this class's level array before writing, so every column up to the
                        // last nonzero one has a level.
                        CheckTechologiesLevel(tech, tClass, valuesFloat);
                        sType = TankStat.StatType.Damage;
                        for (int level = 0; level < valuesFloat.Length; level++)
                        {
                            if (valuesFloat[level] != 0)
                            {
                                valuesFloat[level] -= 1;
                            }
                        }
                        complete = true;
                        break;
                    case "перезарядка, c":
                        valuesFloat = GetFloatValuesFromRow(rowValues);
                        tech = GetTechnology(Technology.Type.Tower);
                        CheckTechologiesLevel(tech, tClass, valuesFloat);
                        sType = TankStat.StatType.ShootSpeed;
                        for (int level = 0; level < valuesFloat.Length; level++)
                        {
                            if (valuesFloat[level] != 0)
                            {
                                valuesFloat[level] -= 1;
                            }
                        }
                        complete = true;
                        break;
                    case "прочность, ед":
                        valuesFloat = GetFloatValuesFromRow(rowValues);
                        tech = GetTechnology(Technology.Type.Armor);
                        CheckTechologiesLevel(tech, tClass, valuesFloat);
                        // Health values are stored as given, with no offset.
                        sType = TankStat.StatType.Health;
                        complete = true;
                        break;
                    case "скорость":
                        valuesFloat = GetFloatValuesFromRow(rowValues);
                        tech = GetTechnology(Technology.Type.Engine);
                        CheckTechologiesLevel(tech, tClass, valuesFloat);
                        sType = TankStat.StatType.Speed;
                        for (int level = 0; level < valuesFloat.Length; level++)
                        {
                            if (valuesFloat[level] != 0)
                            {
                                valuesFloat[level] -= 1;
                            }
                        }
                        complete = true;
                        break;
                    case "мобильность":
                        valuesFloat = GetFloatValuesFromRow(rowValues);
                        tech = GetTechnology(Technology.Type.Track);
                        CheckTechologiesLevel(tech, tClass, valuesFloat);
                        sType = TankStat.StatType.Mobility;
                        for (int level = 0; level < valuesFloat.Length; level++)
                        {
                            if (valuesFloat[level] != 0)
                            {
                                valuesFloat[level] -= 1;
                            }
                        }
                        complete = true;
                        break;
                    // Nonzero values are divided by 100, so 20 becomes 0.2, the same scaling the
                    // tank parser applies to armour.
                    case "защита":
                        valuesFloat = GetFloatValuesFromRow(rowValues);
                        tech = GetTechnology(Technology.Type.Defence);
                        CheckTechologiesLevel(tech, tClass, valuesFloat);
                        sType = TankStat.StatType.Defence;
                        for (int level = 0; level < valuesFloat.Length; level++)
                        {
                            if (valuesFloat[level] != 0)
                            {
                                valuesFloat[level] /= 100;
                            }
                        }
                        complete = true;
                        break;
                    // Writes a second stat, of type Speed, into slot 1 of the Defence technology's
                    // levels. Unlike the other rows it does not grow the level array, so columns
                    // past the existing levels are dropped, and values are stored unchanged.
                    case "снижение скорости":
                        valuesFloat = GetFloatValuesFromRow(rowValues);
                        tech = GetTechnology(Technology.Type.Defence);
                        sType = TankStat.StatType.Speed;
                        additionInArray = 1;
                        complete = true;
                        break;
                }
                // Writes up to the shorter of the values and the levels. A level whose TankStats
                // is missing or too short gets an array of additionInArray + 1 entries, copied and
                // padded with new TankStat objects, so writing slot 1 also creates slot 0 if
                // needed. Zero cells within range still overwrite the stored value.
                if (complete)
                {
                    for (int level = 0; level < valuesFloat.Length && level < tech.TankClass[tClass].Levels.Length; level++)
                    {

                        if (tech.TankClass[tClass].Levels[level].TankStats == null ||
                            tech.TankClass[tClass].Levels[level].TankStats.Length <= additionInArray)
                        {
                            TankStat[] newStats = new TankStat[additionInArray + 1];
                            for (int slot = 0; slot < newStats.Length; slot++)
                            {
                                if (tech.TankClass[tClass].Levels[level].TankStats != null && tech.TankClass[tClass].Levels[level].TankStats.Length > slot)
                                {
                                    newStats[slot] = tech.TankClass[tClass].Levels[level].TankStats[slot];
                                }
                                else
                                {
                                    newStats[slot] = new TankStat();
                                }
                            }
                            tech.TankClass[tClass].Levels[level].TankStats = newStats;
                        }
                        tech.TankClass[tClass].Levels[level].TankStats[additionInArray].Type = sType;
                        tech.TankClass[tClass].Levels[level].TankStats[additionInArray].Value = valuesFloat[level];
                    }
                }
            }
            // Fills requirement gaps before saving, so the stored copy already contains them.
            instance.CheckRequirementLevel();
            instance.Version = version;
            try
            {
                string key = SavePrefs.SHA1("TechnologiesList");

                PlayerPrefs.SetString(key,
                    SavePrefs.ConvertToHex(SavePrefs.EncryptByRijndael(SavePrefs.SerializeToBytes(instance.Technologies))));
                PlayerPrefs.SetString("TechnologiesListVersion", version);
            }
            catch (Exception) { }
        }
        catch (Exception) { }
        DestroyLoadObject();
    }

    /// <summary>
    /// Counts values up to the last nonzero one, so [1.1, 1.2, 0, 0] needs 2 levels. The array only
    /// grows: existing levels are copied over and new empty TechnologyLevel objects fill the rest,
    /// while a longer existing array is left alone.
    /// </summary>
    static void CheckTechologiesLevel(Technology tech, int tankClass, float[] values)
    {
        int valuesLength = values.Length;
        for (int i = values.Length - 1; i >= 0; i--)
        {
            if (values[i] == 0)
            {
                valuesLength--;
            }
            else
            {
                break;
            }
        }
        if (tech.TankClass[tankClass].Levels.Length >= valuesLength)
        {
            return;
        }
        Technology.TechnologyLevel[] temp = new Technology.TechnologyLevel[valuesLength];
        for (int i = 0; i < temp.Length; i++)
        {
            if (tech.TankClass[tankClass].Levels.Length > i)
            {
                temp[i] = tech.TankClass[tankClass].Levels[i];
            }
            else
            {
                temp[i] = new Technology.TechnologyLevel();
            }
        }
        tech.TankClass[tankClass].Levels = temp;
    }

    /// <summary>
    /// Column 0 is the label, and columns 1 onward become floats, with an empty or "\r" cell read
    /// as 0. A row with only a label yields an empty array.
    /// </summary>
    public static float[] GetFloatValuesFromRow(string[] row)
    {
        if (row.Length < 2)
        {
            return new float[0];
        }
        float[] res = new float[row.Length - 1];
        for (int i = 1; i < row.Length; i++)
        {
            if (string.IsNullOrEmpty(row[i]) || row[i] == "\r")
            {
                res[i - 1] = 0;
            }
            else
            {
                res[i - 1] = Convert.ToSingle(row[i].Replace(',', '.'), CultureInfo.InvariantCulture);
            }
        }
        return res;
    }

    /// <summary>
    /// Returns the first technology of that type, or null when none exists.
    /// </summary>
    static Technology GetTechnology(Technology.Type type)
    {
        for (int i = 0; i < instance.Technologies.Length; i++)
        {
            if (instance.Technologies[i].TechnoType == type)
            {
                return instance.Technologies[i];
            }
        }
        return null;
    }

    /// <summary>
    /// A level whose requirement is 0 after a positive one gets the previous value plus 1. Running
    /// forward makes this cascade, so requirements 3, 0, 0 become 3, 4, 5. Level 0 is never
    /// changed.
    /// </summary>
    void CheckRequirementLevel()
    {
        for (int i = 0; i < Technologies.Length; i++)
        {
            for (int j = 0; j < Technologies[i].TankClass.Length; j++)
            {
                for (int k = 1; k < Technologies[i].TankClass[j].Levels.Length; k++)
                {
                    if (Technologies[i].TankClass[j].Levels[k].Requirement.Value == 0 &&
                        Technologies[i].TankClass[j].Levels[k - 1].Requirement.Value > 0)
                    {
                        Technologies[i].TankClass[j].Levels[k].Requirement.Value =
                            Technologies[i].TankClass[j].Levels[k - 1].Requirement.Value + 1;
                    }
                }
            }
        }
    }
}

/// <summary>
/// TankClass is indexed by a tank's Class number and Levels by technology level minus one, as
/// TankParamsManager reads them; TechnoType is the key Parser looks technologies up by.
/// </summary>
[Serializable]
public class Technology
{
    public string Name;
    public int ID;

    public Type TechnoType;
    public string Description;

    public Sprite SmallIcon;
    public Sprite BigIcon;

    public TankClassTechnologies[] TankClass;

    [Serializable] public class TankClassTechnologies
    {
        public TechnologyLevel[] Levels; 
    }

    /// <summary>The bonuses of each level, and the bot level that a level asks for.</summary>
    public BonusLevel[] Levels;

    [Serializable] public class BonusLevel
    {
        public Bonus[] Bonuses;
        public int LevelReq;
    }

    [Serializable] public class TechnologyLevel
    {
        public TankStat[] TankStats;
        public RequirementType Requirement;
    }

    /// <summary>
    /// Parser maps stat rows to these types: Gun for Damage, Tower for ShootSpeed, Armor for
    /// Health, Engine for Speed, Track for Mobility, and Defence for Defence plus the secondary
    /// speed row.
    /// </summary>
    public enum Type
    {
        Armor,
        Gun,
        Engine,
        Tower,
        Track,
        Defence
    }
}

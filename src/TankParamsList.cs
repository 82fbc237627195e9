/*
 * Holds the tank catalogue as a Resources asset and keeps it current from a published spreadsheet.
 * The first access to Instant loads the built-in asset. If PlayerPrefs holds a higher version, it
 * swaps in the encrypted TankParams stored there. It then starts LoadFromGD on a persistent helper
 * object. LoadFromGD downloads tab-separated text and hands it to Parser, which edits the loaded
 * tanks in place, saves them encrypted with the new version and destroys the helper. Every static
 * lookup goes through Instant, so any of them can trigger this load.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Globalization;
using Dordevel;

[CreateAssetMenu(fileName = "Assets/Resources/TankParamsList", menuName = "GameConfigs/Base/TankParamsList", order = 1)]
public class TankParamsList : ScriptableObject
{
    /// <summary>
    /// Compared as a float against the cached and downloaded versions, so "2" counts as newer than
    /// "1.5"; it must stay a number Convert.ToSingle can read.
    /// </summary>
    public string Version = "0";
    
    /// <summary>
    /// Tab-separated export; each row starts with a label in column 0 that Parser switches on.
    /// </summary>
    const string googleDocsUrl = "https://docs.google.com/spreadsheets/d/e/YOUR_TANK_PARAMS_SPREADSHEET_ID/pub?output=tsv";
    public TankParams[] TankParams;
    public TankStatWithIcon[] TankStats;
    public TankClass[] TankClasses;
    /// <summary>
    /// Cached singleton; null until Instant first runs.
    /// </summary>
    static TankParamsList _instant;
    /// <summary>
    /// Host for the download coroutine, since a ScriptableObject cannot run coroutines itself;
    /// removed by DestroyLoadObject when Parser finishes or the download fails.
    /// </summary>
    EmptyBehaviour loadObject;
    /// <summary>
    /// Built lazily by GetTankStat from TankStats and never rebuilt, so later changes to TankStats
    /// are not seen through it.
    /// </summary>
    static Dictionary<TankStat.StatType, TankStatWithIcon> tankStatsDictionary;

    public static TankParamsList Instant
    {
        get
        {
            if (_instant == null)
            {
                _instant = Resources.Load<TankParamsList>("TankParamsList");
                try
                {
                    // Cached data replaces the built-in tanks only when its version is strictly
                    // higher: with a built-in "2" and a stored "3" the cached array is used, while
                    // a stored "2" leaves the asset as shipped.
                    if (PlayerPrefs.HasKey("TankParamsListVersion") &&
                        Convert.ToSingle(_instant.Version, CultureInfo.InvariantCulture) < Convert.ToSingle(PlayerPrefs.GetString("TankParamsListVersion"), CultureInfo.InvariantCulture))
                    {
                        string key = SavePrefs.SHA1("TankParamsListTankParams");
                        if (PlayerPrefs.HasKey(key))
                        {
                            // Reverses the chain Parser writes: hex text, decrypted through
                            // SavePrefs, then deserialized into the tank array. If the data key is
                            // absent, only the version is taken over.
                            _instant.TankParams = SavePrefs.DeserializeFromBytes<TankParams[]>(SavePrefs.DecryptByRijndael(SavePrefs.ConvertFromHex(PlayerPrefs.GetString(key))));
                        }
                        _instant.Version = PlayerPrefs.GetString("TankParamsListVersion");
                    }
                }
                catch (Exception)
                {
                }
                // A failure reading the cache is swallowed above, so the built-in data stays in
                // use and the download below still starts.
                try
                {
                    _instant.loadObject = new GameObject("loadObject").AddComponent<EmptyBehaviour>();
                    // DontDestroyOnLoad keeps the helper alive across scene loads so a pending
                    // download is not cut off. The coroutine starts on every first access, even
                    // when cached data was applied.
                    DontDestroyOnLoad(_instant.loadObject.gameObject);
                    _instant.loadObject.StartCoroutine(LoadFromGD());
                }
                catch (Exception)
                {

                }
            }
            // Returned before the download completes, so callers first see built-in or cached
            // values and the downloaded ones only after Parser runs in a later frame.
            return _instant;
        }
    }

    static void DestroyLoadObject()
    {
        // Does nothing before Instant has created the helper.
        if (_instant != null && _instant.loadObject != null)
        {
            GameObject.Destroy(_instant.loadObject.gameObject);
        }
    }

    /// <summary>
    /// Linear search by ID; an unknown ID falls back to the first tank in the array instead of
    /// failing, while an empty array throws IndexOutOfRangeException.
    /// </summary>
    public static TankParams GetTank(int id)
    {
        for (int i = 0; i < Instant.TankParams.Length; i++)
        {
            if (Instant.TankParams[i].ID == id)
            {
                return Instant.TankParams[i];
            }
        }
        return Instant.TankParams[0];
    }

    public static float GetMaxTankStrenght(int id)
    {
        TankParams tParams = GetTank(id);
        float strenght = tParams.Strenght;
        // Adds 5 for each level the first technology defines for this tank's class: a tank with
        // Strenght 100 whose class has 10 levels there gives 150. Class indexes TankClass
        // directly, so it must be in range.
        strenght += TechnologiesList.Instance.Technologies[0].TankClass[tParams.Class].Levels.Length * 5;
        return strenght;
    }

    /// <summary>
    /// Inclusive at both ends and in array order; returns an empty list when no tank fits.
    /// </summary>
    public static List<TankParams> GetTanksByStrenght(float min, float max)
    {
        List<TankParams> tanks = new List<TankParams>();
        for (int i = 0; i < Instant.TankParams.Length; i++)
        {
            TankParams t = Instant.TankParams[i];
            if (t.Strenght >= min && t.Strenght <= max)
            {
                tanks.Add(t);
            }
        }
        return tanks;
    }

    public static TankParams GetTankByStrenght(float strenght)
    {
        // Starts from GetTank(0). A tank replaces the current pick only if it is within the limit
        // and strictly stronger than the pick. With a start of strength 10, others of 20 and 30,
        // and a limit of 25, the result is the 20 tank. Ties keep the earlier tank.
        TankParams t = GetTank(0);
        for (int i = 0; i < Instant.TankParams.Length; i++)
        {
            TankParams p = Instant.TankParams[i];
            if(p.Strenght<=strenght && p.Strenght > t.Strenght)
            {
                t = p;
            }
        }
        return t;
    }

    public static TankStatWithIcon GetTankStat(TankStat.StatType type)
    {
        // Filled on the first call. A duplicate Type in TankStats makes Add throw, and asking for
        // a type with no entry throws KeyNotFoundException.
        if (tankStatsDictionary == null)
        {
            tankStatsDictionary = new Dictionary<TankStat.StatType, TankStatWithIcon>();
            for (int i = 0; i < Instant.TankStats.Length; i++)
            {
                tankStatsDictionary.Add(Instant.TankStats[i].Type, Instant.TankStats[i]);
            }
        }
        return tankStatsDictionary[type];
    }

    /// <summary>
    /// Polls once per frame for at most 5 seconds of wall-clock time. A timeout or network error
    /// logs, removes the helper object and ends without parsing, leaving the current data as it is.
    /// </summary>
    static IEnumerator LoadFromGD()
    {
        WWW request = new WWW(googleDocsUrl);
        DateTime startTime = DateTime.Now;
        while (!request.isDone && (DateTime.Now - startTime).TotalSeconds < 5)
        {
            yield return null;
        }
        // isDone still false here means the 5-second limit ran out.
        if (!request.isDone || request.error != null)
        {
            // Handle Fail
            Debug.Log("TankParams LoadFromGD request error");
            Debug.Log(request.error);
            request.Dispose();
            DestroyLoadObject();
            yield break;
        }

        // Parser works on _instant, which Instant has already set before starting this coroutine.
        Parser(request.text);
        request.Dispose();
    }

    /// <summary>
    /// Synchronous form of LoadFromGD: it spins in a loop without yielding for up to 5 seconds,
    /// then applies the same failure check and parse.
    /// </summary>
    static void LoadFromGDSimple()
    {
        WWW request = new WWW(googleDocsUrl);
        DateTime startTime = DateTime.Now;
        while (!request.isDone && (DateTime.Now - startTime).TotalSeconds < 5)
        {
            
        }
        if (!request.isDone || request.error != null)
        {
            // Handle Fail
            Debug.Log("TankParams LoadFromGD request error");
            Debug.Log(request.error);
            request.Dispose();
            DestroyLoadObject();
            return;
        }

        Parser(request.text);
        request.Dispose();
    }

    /// <summary>
    /// Reads the sheet in two passes. The first finds the first "version" row and stops. The second
    /// applies every labelled row to the tank chosen by the most recent "name" row, so row order in
    /// the sheet matters. Any exception, including a missing or older version, abandons the rest of
    /// the parse and the save, but edits already made to tanks stay in memory. The helper object is
    /// destroyed in every case.
    /// </summary>
    static void Parser(string handlerText)
    {
        try
        {
            TankParams tParams = null;
            // Rows are split on '\n' only, so a '\r' can trail the last cell; the "\r" and
            // control-character checks below account for it.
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
                    // A version cell that is empty or only "\r" counts as absent, which leads to
                    // the exception below.
                    if (rowValues.Length < 2 || string.IsNullOrEmpty(rowValues[1]) || rowValues[1] == "\r")
                    {
                        break;
                    }
                    version = rowValues[1];
                    break;
                }
            }

            // An equal version is accepted and parsed again; only a missing or strictly lower one
            // is rejected.
            if (version == null || Convert.ToSingle(version, CultureInfo.InvariantCulture) < Convert.ToSingle(_instant.Version, CultureInfo.InvariantCulture))
            {
                throw new ArgumentException("version from GD is not correct");
            }

            for (int i = 0; i < rows.Length; i++)
            {
                string[] rowValues = rows[i].Split('\t');
                // Rows that follow no known tank's "name" row are skipped.
                if (rowValues.Length < 1 || string.IsNullOrEmpty(rowValues[0]) || (tParams == null && rowValues[0].ToLower() != "name"))
                {
                    continue;
                }
                switch (rowValues[0].ToLower())
                {
                    // Selects the tank whose Name equals column 1, a trailing "\r" aside. If none
                    // matches, tParams is null until the next "name" row.
                    case "name":
                        tParams = null;
                        for (int j = 0; j < _instant.TankParams.Length; j++)
                        {
                            if (_instant.TankParams[j].Name == rowValues[1].Trim())
                            {
                                tParams = _instant.TankParams[j];
                                break;
                            }
                        }
                        break;
                    case "class":
                        // Read as a float and truncated, so "2,0" becomes class 2.
                        tParams.Class = (int)(Convert.ToSingle(rowValues[1].Replace(',', '.'), CultureInfo.InvariantCulture));
                        break;
                    case "price":
                        // Column 1 picks the currency, "money" or "crystal"; any other word leaves
                        // the type unchanged while column 2 still sets the amount.
                        if (String.Equals(rowValues[1], "money"))
                        {
                            tParams.Price.Type = PlayerInfo.Param.Money;
                        }
                        else if (String.Equals(rowValues[1], "crystal"))
                        {
                            tParams.Price.Type = PlayerInfo.Param.PremiumMoney;
                        }
                        tParams.Price.Value = Convert.ToSingle(rowValues[2].Replace(',', '.'), CultureInfo.InvariantCulture);
                        break;
                    case "requirements":
                        // Same pattern as price: "level" or "league" sets the requirement type,
                        // and column 2 sets its value.
                        if (String.Equals(rowValues[1], "level"))
                        {
                            tParams.Requirements.Type = RequirementType.ReqType.Level;
                        }
                        else if (String.Equals(rowValues[1], "league"))
                        {
                            tParams.Requirements.Type = RequirementType.ReqType.League;
                        }
                        tParams.Requirements.Value = Convert.ToSingle(rowValues[2].Replace(',', '.'), CultureInfo.InvariantCulture);
                        break;
                    // These rows each overwrite one existing stat (Damage, ShootSpeed, Health,
                    // Speed or Mobility); when the tank has no entry of that type the row is
                    // ignored.
                    case "урон, множ":
                        for (int j = 0; j < tParams.Params.Length; j++)
                        {
                            if (tParams.Params[j].Type == TankStat.StatType.Damage)
                            {
                                tParams.Params[j].Value = Convert.ToSingle(rowValues[1].Replace(',', '.'), CultureInfo.InvariantCulture);
                                break;
                            }
                        }
                        break;
                    case "перезарядка, множ":
                        for (int j = 0; j < tParams.Params.Length; j++)
                        {
                            if (tParams.Params[j].Type == TankStat.StatType.ShootSpeed)
                            {
                                tParams.Params[j].Value = Convert.ToSingle(rowValues[1].Replace(',', '.'), CultureInfo.InvariantCulture);
                                break;
                            }
                        }
                        break;
                    case "прочность, ед":
                        for (int j = 0; j < tParams.Params.Length; j++)
                        {
                            if (tParams.Params[j].Type == TankStat.StatType.Health)
                            {
                                tParams.Params[j].Value = Convert.ToSingle(rowValues[1].Replace(',', '.'), CultureInfo.InvariantCulture);
                                break;
                            }
                        }
                        break;
                    case "скорость":
                        for (int j = 0; j < tParams.Params.Length; j++)
                        {
                            if (tParams.Params[j].Type == TankStat.StatType.Speed)
                            {
                                tParams.Params[j].Value = Convert.ToSingle(rowValues[1].Replace(',', '.'), CultureInfo.InvariantCulture);
                                break;
                            }
                        }
                        break;
                    case "мобильность":
                        for (int j = 0; j < tParams.Params.Length; j++)
                        {
                            if (tParams.Params[j].Type == TankStat.StatType.Mobility)
                            {
                                tParams.Params[j].Value = Convert.ToSingle(rowValues[1].Replace(',', '.'), CultureInfo.InvariantCulture);
                                break;
                            }
                        }
                        break;
                    case "strenght":
                        tParams.Strenght = Convert.ToSingle(rowValues[1].Replace(',', '.'), CultureInfo.InvariantCulture);
                        break;
                    case "experience":
                        tParams.Experience = Convert.ToSingle(rowValues[1].Replace(',', '.'), CultureInfo.InvariantCulture);
                        break;
                    case "coins":
                        tParams.Coins = Convert.ToSingle(rowValues[1].Replace(',', '.'), CultureInfo.InvariantCulture);
                        break;
                    // The value is divided by 100, so a cell of 25 stores 0.25. Unlike the other
                    // stats, a missing Defence entry is added by copying Params into an array one
                    // longer, so 5 stats become 6.
                    case "базовая броня, ед":
                        bool complete = false;
                        for (int j = 0; j < tParams.Params.Length; j++)
                        {
                            if (tParams.Params[j].Type == TankStat.StatType.Defence)
                            {
                                tParams.Params[j].Value = Convert.ToSingle(rowValues[1].Replace(',', '.'), CultureInfo.InvariantCulture) / 100f;
                                complete = true;
                                break;
                            }
                        }
                        if (!complete)
                        {
                            TankStat[] temp = new TankStat[tParams.Params.Length + 1];
                            for (int j = 0; j < tParams.Params.Length; j++)
                            {
                                temp[j] = tParams.Params[j];
                            }
                            temp[temp.Length - 1] = new TankStat()
                            {
                                Type = TankStat.StatType.Defence,
                                Value = Convert.ToSingle(rowValues[1].Replace(',', '.'), CultureInfo.InvariantCulture) / 100f
                            };
                            tParams.Params = temp;
                        }
                        break;
                    // Each cell is a currency letter followed by an amount: Cyrillic м or Latin m
                    // gives Money, Cyrillic к or Latin c gives PremiumMoney, so "m1500" is 1500
                    // Money. Cells starting with another letter are skipped, and the first empty
                    // or control-character cell ends the list.
                    case "цена улучшений":
                        List<Price> prList = new List<Price>();
                        for (int j = 1; j < rowValues.Length; j++)
                        {
                            if (string.IsNullOrEmpty(rowValues[j]) || char.IsControl(rowValues[j][0]))
                            {
                                break;
                            }
                            Price p = new Price();
                            switch (rowValues[j][0])
                            {
                                case 'м':
                                case 'm':
                                    p.Type = PlayerInfo.Param.Money;
                                    break;
                                case 'к':
                                case 'c':
                                    p.Type = PlayerInfo.Param.PremiumMoney;
                                    break;
                                default:
                                    continue;
                            }
                            p.Value = Convert.ToSingle(rowValues[j].Remove(0, 1).Replace(',', '.'), CultureInfo.InvariantCulture);
                            prList.Add(p);
                        }
                        // The whole list is replaced, so the number of upgrade prices follows the
                        // sheet.
                        tParams.UpgradePrices = prList.ToArray();
                        break;
                    case "доставка улучшений":
                        // One float per cell, read until the first empty or control-character
                        // cell, replacing the whole array.
                        List<float> uTime = new List<float>();
                        for (int j = 1; j < rowValues.Length; j++)
                        {
                            if (string.IsNullOrEmpty(rowValues[j]) || char.IsControl(rowValues[j][0]))
                            {
                                break;
                            }
                            uTime.Add(Convert.ToSingle(rowValues[j].Replace(',', '.'), CultureInfo.InvariantCulture));
                        }
                        tParams.UpgradeTimes = uTime.ToArray();
                        break;
                    case "unique price multiplier":
                        tParams.UniquePriceMultiplier = Convert.ToSingle(rowValues[1].Replace(',', '.'), CultureInfo.InvariantCulture);
                        break;
                }
            }

            // Version and saved copy are written only after every row parsed, so the next launch's
            // Instant loads exactly this set under a matching version.
            _instant.Version = version;
            try
            {
                string key = SavePrefs.SHA1("TankParamsListTankParams");

                // Serialized, encrypted and hex-encoded through SavePrefs under the hashed key
                // Instant reads. The version is stored second, so if saving the data throws, the
                // version key is left as it was.
                PlayerPrefs.SetString(key,
                    SavePrefs.ConvertToHex(SavePrefs.EncryptByRijndael(SavePrefs.SerializeToBytes(_instant.TankParams))));
                PlayerPrefs.SetString("TankParamsListVersion", version);
            }
            catch (Exception) { }
        }
        catch (Exception)
        {
        }
        DestroyLoadObject();
    }
}

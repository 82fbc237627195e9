/*
 * Holds the game's global state as static fields: options, current mission, player profile, tank
 * technologies, bought items, tank equipment and premium time. Init is a coroutine that
 * initializes the other data sources in a fixed order, optionally yielding a frame between steps,
 * then calls Load, then sets up ads and sends session analytics. Save writes the same fields back
 * through SavePrefs under the keys that Load reads. Premium time is tracked twice, as an expiry
 * date and as a counted-down number of seconds, and PremiumTime reconciles the two each time it is
 * read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using Dordevel;

/// <summary>
/// UnityEvent&lt;T&gt; is abstract, so these empty subclasses make instances such as OnSoundChange
/// possible.
/// </summary>
public class Event<T> : UnityEvent<T>
{
}
public class Event<T, K> : UnityEvent<T, K>
{
}

//! Взаимодействие со SharedPreferences :
//!     SavePrefs принимает любой типизированный объект, а SPlayerPrefs работает со строками.

public static class StaticData
{
    #region Options
    public static Event<bool> OnSoundChange = new Event<bool>();
    private static bool _sound = false;
    public static bool Sound
    {
        get
        {
            return _sound;
        }
        set
        {
            _sound = value;
            // Fires on every assignment, even if the value is unchanged, so listeners also hear
            // the values that Load assigns.
            OnSoundChange.Invoke(_sound);
        }
    }

    public static Event<bool> OnMusicChange = new Event<bool>();
    private static bool _music = false;
    public static bool Music
    {
        get
        {
            return _music;
        }
        set
        {
            _music = value;
            OnMusicChange.Invoke(_music);
        }
    }

    /// <summary>
    /// Load overrides this with "Tutorial" when the tutorial is at step 0.
    /// </summary>
    public static string CurrentScene = "Hungar";

    public static bool FirstLaunch = false;

    #endregion

    private static readonly int[] _defaultCards = new int[] { 0, 1 };
    private static bool _loaded = false;

    public static int CurrentMission;
    public static List<int> MissionRank;
    public static PlayerParams PlayerParams;

    public static List<int[]> Technologies;
    public static ValueTriple<int, long, int> TechnologyDelivery;
    public static List<ValuePair<int, int>> TechnologiesDelivered;

    public static List<int> BoughtTanks;
    public static List<int> BoughtCamouflages;
    public static List<int> BoughtDecals;
    public static int[][] TanksEquipment;

    public static DateTime PremiumExpires;
    public static float PremiumLeft;
    /// <summary>
    /// realtimeSinceStartup at the last moment elapsed time was subtracted from PremiumLeft.
    /// </summary>
    private static float TimeSincePremCheck;

    public static int InappDone = 0;

    #region Init
    /// <summary>
    /// With withDelays false the whole sequence runs in one step; with true, each yield return null
    /// spreads the work over frames. The order matters because Load reads MissionData.Missions and
    /// SynchronizedTime.Time, which are initialized earlier.
    /// </summary>
    public static IEnumerator Init(bool withDelays = true)
    {
        if (_loaded) yield break;

        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        if (withDelays) yield return null;

        //-------------Initializing all data storages/parsers including ones needed for loading--------
        PlayerInfo.Init();
        WeaponList.Init();

        if (withDelays) yield return null;

        MissionData.Init();
        SynchronizedTime.Init();

        if (withDelays) yield return null;

        SoundList.Init();

        if (withDelays) yield return null;

        PlayerStatsCounter.Init();

        ShopWindowPurchasesList.Init();

        if (withDelays) yield return null;


        //------------Loading saved data (including ParamsData.Init() call)--------------
        StaticController.Load();

        if (withDelays) yield return null;
        Load();

        if (withDelays) yield return null;
        InitAd();

        if (withDelays) yield return null;
        // Set only after every step has finished, so the early exit above applies only to a
        // completed load.
        _loaded = true;
    }

    private static void InitAd()
    {
        // Reuses a plugin already in the scene; otherwise it instantiates the prefab from
        // Resources.
        DordevelPlugin adsPlugin = GameObject.FindObjectOfType<DordevelPlugin>();
        if (adsPlugin == null)
        {
            adsPlugin = GameObject.Instantiate(Resources.Load<GameObject>("Prefab/DordevelAdsPlugin")).GetComponent<DordevelPlugin>();
        }
        adsPlugin.Init();
        adsPlugin.HideBanner();
        // Runs after Load, since the session counter it updates is read from the saved data.
        SendSessionAnalitics();
    }

    #endregion

    #region Save/Tune
    private static void Load()
    {
        // The defaults of 1 mean sound and music are on and FirstLaunch is true when nothing has
        // been saved.
        Sound = SavePrefs.GetInt("Sound", 1, false) == 1;
        Music = SavePrefs.GetInt("Music", 1, false) == 1;
        FirstLaunch = SavePrefs.GetInt("FirstLaunch", 1, false) == 1;
        CurrentMission = SavePrefs.GetInt("CurrentMission", 0, false);

        // Prefers the JSON profile under PlayerParams_str; otherwise it takes the object stored
        // under PlayerParams, or a new default profile.
        if (SavePrefs.HasKey("PlayerParams_str", true))
        {
            PlayerParams = new PlayerParams(SavePrefs.GetString("PlayerParams_str", string.Empty, true));
        }
        else
        {
            PlayerParams = SavePrefs.Get("PlayerParams", new PlayerParams(), true);
        }

        // Технические работы, сброс до базового танка (если на обучении).
        if (HungarTutorial.GetStep() < (int)HungarTutorial.Steps.SecondPurchases)
        {
            // Until the tutorial reaches SecondPurchases, the tank is forced back to 0.
            PlayerParams.TankID = 0;
        }

        // Технические работы, сброс задания (если в обучении).
        if (HungarTutorial.GetStep() == 0)
        {
            CurrentScene = "Tutorial";
            // First throws InvalidOperationException if no mission has the Deathmatch type.
            CurrentMission = MissionData.Missions.First(x => x.Type == Mission.MissionType.Deathmatch).ID;
        }

        //{Технологии}
        Technologies = new List<int[]>();
        // Builds one progress array per tank. A saved array shorter than the current technology
        // count is zero-padded; for example, [2, 1] with four technologies becomes [2, 1, 0, 0].
        // An array of equal or greater length is kept as is.
        for (int tankCounter = 0; tankCounter < TankParamsList.Instant.TankParams.Length; tankCounter++)
        {
            int[] tankTechnologiesProgress = SavePrefs.Get("Technologies_Tank" + tankCounter, new int[0], true);

            //Поправка на добавление новой технологии
            if (tankTechnologiesProgress == null || tankTechnologiesProgress.Length < TechnologiesList.Instance.Technologies.Length)
            {
                int[] newProgress = new int[TechnologiesList.Instance.Technologies.Length];
                for (int techCounter = 0; techCounter < newProgress.Length; techCounter++)
                {
                    if (tankTechnologiesProgress != null && techCounter < tankTechnologiesProgress.Length)
                        newProgress[techCounter] = tankTechnologiesProgress[techCounter];
                    else
                        newProgress[techCounter] = 0;
                }

                Technologies.Add(newProgress);
            }
            else
            {
                Technologies.Add(tankTechnologiesProgress);
            }
        }
        // When the key is absent, TechnologyDelivery keeps its previous value; Save deletes the
        // key when the value is null.
        if (SavePrefs.HasKey("TechnologyDelivery", true))
        {
            TechnologyDelivery = SavePrefs.Get("TechnologyDelivery", new ValueTriple<int, long, int>(), true);
        }

        TechnologiesDelivered = SavePrefs.Get("TechnologiesDelivered", new List<ValuePair<int, int>>(), true);

        //{Tanks}
        BoughtTanks = SavePrefs.Get("BoughtTanks", new List<int>(), true);
        // Tank 7 and camouflage 0 are added whenever they are missing from the saved lists.
        if (!BoughtTanks.Contains(7))
            BoughtTanks.Add(7); // Футбольный мяч всегда в наличии

        //{Camouflages}
        BoughtCamouflages = SavePrefs.Get("BoughtCamouflages", new List<int>(), true);
        if (!BoughtCamouflages.Contains(0))
            BoughtCamouflages.Add(0); // Стандартная камуфляжка всегда в наличии

        //{Decals}
        BoughtDecals = SavePrefs.Get("BoughtDecals", new List<int>(), true);

        //{Premiun account}
        if (SavePrefs.HasKey("PremiumExpires", true))
        {
            // Stored as DateTime ticks, matching what Save writes.
            PremiumExpires = new DateTime(SavePrefs.Get("PremiumExpires", (long)0, true));
            PremiumLeft = SavePrefs.GetFloat("PremiumLeft", 0f, true);
        }
        else
        {
            // With no saved premium, the expiry is now and nothing is left, so IsPremium reads
            // false.
            PremiumExpires = SynchronizedTime.Time;
            PremiumLeft = 0;
        }

        //{Inapps}
        InappDone = SavePrefs.GetInt("InappDone", 0, true);

        // Иначе заносилось несколько дней за одну сессию
        TimeSincePremCheck = Time.realtimeSinceStartup;

        // Each tank gets three slots. Saved values are copied up to three per tank; extra values
        // are dropped, and tanks without saved data stay at zero. For example, a saved [[4, 2]]
        // gives tank 0 the slots [4, 2, 0].
        int[][] tankEquipment = SavePrefs.Get("TanksEquipment", new int[0][], true);

        TanksEquipment = new int[TankParamsList.Instant.TankParams.Length][];

        for (int tankNumber = 0; tankNumber < TanksEquipment.Length; tankNumber++)
        {
            TanksEquipment[tankNumber] = new int[] { 0, 0, 0 };

            if (tankEquipment.Length > tankNumber && tankEquipment[tankNumber] != null)
            {
                for (int i = 0; i < tankEquipment[tankNumber].Length && i < TanksEquipment[tankNumber].Length; i++)
                {
                    TanksEquipment[tankNumber][i] = tankEquipment[tankNumber][i];
                }
            }
        }
    }

    /// <summary>
    /// При возникновении ошибки дождаться следующего сохранения во избежание потери данных.
    /// </summary>
    public static void Save()
    {
        SavePrefs.SetInt("Sound", Sound ? 1 : 0, false);
        SavePrefs.SetInt("Music", Music ? 1 : 0, false);
        SavePrefs.SetInt("FirstLaunch", FirstLaunch ? 1 : 0, false);

        SavePrefs.SetInt("CurrentMission", CurrentMission, false);
        SynchronizedTime.Save();
        PlayerStatsCounter.Save();

        // The JSON string goes under the key that Load checks first.
        SavePrefs.SetString("PlayerParams_str", PlayerParams.ToString(), true);

        //{Технологии}
        for (int tankCounter = 0; tankCounter < Technologies.Count; tankCounter++)
        {
            // One key per tank index, matching the Technologies_Tank keys that Load reads.
            SavePrefs.Set<int[]>("Technologies_Tank" + tankCounter, Technologies[tankCounter], true);
        }
        if (TechnologyDelivery != null)
        {
            SavePrefs.Set<ValueTriple<int, long, int>>("TechnologyDelivery", TechnologyDelivery, true);
        }
        else if (SavePrefs.HasKey("TechnologyDelivery", true))
        {
            SavePrefs.DeleteKey("TechnologyDelivery", true);
        }
        SavePrefs.Set<List<ValuePair<int, int>>>("TechnologiesDelivered", TechnologiesDelivered, true);

        //{Tanks}
        SavePrefs.Set<List<int>>("BoughtTanks", BoughtTanks, true);

        //{Camouflages}
        SavePrefs.Set<List<int>>("BoughtCamouflages", BoughtCamouflages, true);

        //{Decals}
        SavePrefs.Set<List<int>>("BoughtDecals", BoughtDecals, true);
        SavePrefs.Set<int[][]>("TanksEquipment", TanksEquipment, true);

        //{Premium account}
        TimeSpan time = PremiumTime;
        // PremiumTime is read on the line above because reading it subtracts elapsed time and
        // reconciles PremiumExpires and PremiumLeft, so the saved pair is current.
        SavePrefs.Set<long>("PremiumExpires", PremiumExpires.Ticks, true);
        SavePrefs.SetFloat("PremiumLeft", PremiumLeft, true);

        //{Inapps}
        SavePrefs.SetInt("InappDone", InappDone, true);

        SavePrefs.Save();
    }

    /// <summary>
    /// Serializes with BinaryFormatter, so T must be serializable, then stores the result as Base64
    /// in the chosen store. Returns false only on PlayerPrefsException; serialization errors
    /// propagate.
    /// </summary>
    public static bool SavePrefData<T>(string prefKey, T serializableObject, bool useSPlayerPrefs = true)
    {
        using (MemoryStream _memoryStream = new MemoryStream())
        {
            bool status = false;

            // Serialization of an user's object:
            BinaryFormatter _formatter = new BinaryFormatter();
            _formatter.Serialize(_memoryStream, serializableObject);

            string save = System.Convert.ToBase64String(_memoryStream.ToArray());

            try
            {
                if (useSPlayerPrefs)
                    SPlayerPrefs.SetString(prefKey, save);
                else
                    UnityEngine.PlayerPrefs.SetString(prefKey, save);

                status = true;
            }
            catch (UnityEngine.PlayerPrefsException)
            {
                status = false;
            }

            return status;
        }
    }

    /// <summary>
    /// Returns default(T) when the key is missing. Stored text that is not valid Base64 makes
    /// FromBase64String throw FormatException.
    /// </summary>
    public static T LoadPrefData<T>(string prefKey, bool useSPlayerPrefs = true)
    {
        bool hasKey;

        if (useSPlayerPrefs)
            hasKey = SPlayerPrefs.HasKey(prefKey);
        else
            hasKey = UnityEngine.PlayerPrefs.HasKey(prefKey);

        if (hasKey)
        {

            string stringData;

            if (useSPlayerPrefs)
                stringData = SPlayerPrefs.GetString(prefKey);
            else
                stringData = UnityEngine.PlayerPrefs.GetString(prefKey);

            using (MemoryStream _memoryStream = new MemoryStream(System.Convert.FromBase64String(stringData)))
            {
                // Deserialize the object from the prefs:
                BinaryFormatter _formatter = new BinaryFormatter();
                T data = (T)_formatter.Deserialize(_memoryStream);

                return data;
            }
        }
        else
            return default(T);
    }

    /// <summary>
    /// Cheat activation.
    /// </summary>
    public static void ActivateCheat()
    {
        PlayerInfo.Set(PlayerInfo.Param.Money, 100000);
        PlayerInfo.Set(PlayerInfo.Param.PremiumMoney, 10000);
    }
    #endregion


    #region Properties
    public static bool IsPremium
    {
        get
        {
            // Goes through PremiumTime, so every IsPremium check also deducts elapsed time.
            return PremiumTime.TotalSeconds > 0;
        }
    }

    public static TimeSpan PremiumTime
    {
        get
        {
            // Uses the later of network time and device time, so moving the device clock back does
            // not lengthen premium.
            DateTime networkTime = SynchronizedTime.Time;
            DateTime actualTime = DateTime.UtcNow;

            if (networkTime > actualTime)
                actualTime = networkTime;

            // PremiumLeft counts down by the real time since the last check, and the smaller of
            // the clock-based remainder and PremiumLeft wins. Example: the clock gives 100 s and
            // PremiumLeft is 60, so the expiry moves to now + 60 and 60 s is returned. If the
            // clock gives 30 s instead, PremiumLeft drops to 30.
            PremiumLeft -= Time.realtimeSinceStartup - TimeSincePremCheck;
            TimeSincePremCheck = Time.realtimeSinceStartup;

            TimeSpan time = PremiumExpires - actualTime;
            if (time.TotalSeconds <= PremiumLeft)
            {
                PremiumLeft = (float)time.TotalSeconds;
                return time;
            }
            else
            {
                PremiumExpires = actualTime.AddSeconds(PremiumLeft);
                return PremiumExpires - actualTime;
            }
        }
    }

    /// <summary>
    /// While premium is active, the added seconds extend both values; otherwise a new period starts
    /// from the later of network and device time.
    /// </summary>
    public static void SetPremium(float seconds)
    {
        if (IsPremium)
        {
            PremiumExpires = PremiumExpires.AddSeconds(seconds);
            PremiumLeft += seconds;
        }
        else
        {
            DateTime networkTime = SynchronizedTime.Time;
            DateTime actualTime = DateTime.UtcNow;

            if (networkTime > actualTime)
                actualTime = networkTime;

            PremiumExpires = actualTime.AddSeconds(seconds);
            PremiumLeft = seconds;
        }
    }

    /// <summary>
    /// Количество заходов в игру. 
    /// Считается по сохранению в данные. (Имеет смысл запускать после Load/Save)
    /// </summary>
    private static void SendSessionAnalitics()
    {
        // The count is read, incremented, sent with the event and then stored, so each Init adds
        // one.
        int sessionCount = SavePrefs.GetInt("SessionCount", 0, false);
        sessionCount++;
        Amplitude.Instance.logEvent("SessionStart", new Dictionary<string, object>() { { "count", sessionCount } });
        AmplitudeParams.SetParams();

        SavePrefs.SetInt("SessionCount", sessionCount, false);

        Debug.Log("SessionStart Amplitude event send");
    }
    #endregion

    /// <summary>
    /// Clears all three stores: Unity PlayerPrefs, SPlayerPrefs and SavePrefs.
    /// </summary>
    public static void ResetPrefs()
    {
        PlayerPrefs.DeleteAll();
        SPlayerPrefs.DeleteAll();
        Dordevel.SavePrefs.DeleteAll();
    }
}

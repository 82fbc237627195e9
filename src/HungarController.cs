/*
 * Drives the main menu scene: Awake loads static data and quality settings, shows the current tank
 * and starts menu music, and the Start coroutine then sets up windows, popups, the tutorial and
 * the top bar. Once the tutorial is finished it also sends player info and requests the player's
 * league, whose callback may show a reward window. Starting a mission sends early tutorial steps
 * to the Tutorial scene, charges fuel to non-premium players and loads the mission level, either
 * directly or after fetching bot parameters. The static instance is set in Awake and cleared on
 * mission start and on destroy, and the league callback reads it to tell whether the menu is still
 * open. Ad pacing lives in static fields, so it outlasts this object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using Dordevel;
using Dordevel.UI;

public class HungarController : MonoBehaviour
{
    public ExperienceWindow ExperienceWindow;
    public HungarTutorial HungarTutorial;
    public TankShopWindow TankShopWindow;

    /// <summary>
    /// Time of the last ad, seeded by Start on its first run and updated by ShowAd.
    /// </summary>
    [HideInInspector]
    public static DateTime LastAdShow;

    /// <summary>
    /// Counts ads attempted by ShowAd and chooses between rewarded and interstitial ads.
    /// </summary>
    private static int _adCounter = 0;

    /// <summary>
    /// Non-null only while this menu is open and no mission has been started from it.
    /// </summary>
    private static HungarController instance;

    private void Awake()
    {
        AmplitudeParams.SetParams();
        instance = this;
        StaticData.Init(true);
        QualityWindow.QualityInit(true);
        TankShopWindow.ShowCurrentTank();
        TechnoWindow.CheckDelivery();
        SoundManager.PlayMusic("menu_music");
        DataBaseManager.CheckVersion();
    }

    private IEnumerator Start()
    {
        ScreenController.Init<ShopWindow>();
        ScreenController.Init<TankShopWindow>();
        if (DataBasePing.NewVersionAvaible)
            UpdateAvaible.ShowStatic(false);
        NewInUpdateWindow.Show();
        yield return null;
        Time.timeScale = 1;
        HungarTutorial.Init();
        if (RootChecker.IsRootedDevice())
            PopupWindow.Show(Localizator.s("root_warning"), Localizator.s("root_warning_message"), PopupWindow.ButtonType.Ok);
        // default(DateTime) means the time has never been set, so ad timing starts from now
        // instead of from year 1.
        if (LastAdShow == default(DateTime))
            LastAdShow = SynchronizedTime.Time;
        StaticController.LoadLevel.SceneLoaded();
        DOVirtual.DelayedCall(0.1f, () => { PlayerPrefs.SetInt("FirstLaunchGraphic_fail", 0); });
        ScreenController.Show<HungarTopBar>();
        // Closing the level-up window runs the tutorial's level-up check.
        ExperienceWindow.OnHide = HungarTutorial.CheckActiveOnLevelUp;
        ExperienceWindow.Init();
        if (string.IsNullOrEmpty(StaticData.PlayerParams.Name))
        {
            ScreenController.Init<PlayerNameWindow>();
        }
        // Server calls run only after the tutorial is complete; if the selected tank is not among
        // the bought tanks, the selection falls back to tank ID 7.
        if (HungarTutorial.GetStep() >= HungarTutorial.LastStep)
        {
            DataBaseManager.SendPlayerInfo();
            DataBaseManager.GetMyLeague(OnLeagueGet);
            if (!StaticData.BoughtTanks.Contains(StaticData.PlayerParams.TankID))
                StaticData.PlayerParams.TankID = 7;
        }
        if (!SalePopup.Showed)
            SalePopup.ShowStatic("hungar");
    }

    /// <summary>
    /// Parses only the first data row. The league is always stored, and the reward window and event
    /// appear only when a reward was gained; null or empty results return without changes.
    /// </summary>
    private static void OnLeagueGet(string[] columns, List<string[]> data)
    {
        if (columns == null || data == null || data.Count == 0)
            return;
        var leagueData = new DataBaseManager.LeagueAndReward(columns, data[0]);
        var prevLeague = StaticData.PlayerParams.League;
        StaticData.PlayerParams.League = leagueData.League;
        if (leagueData.RewardGain)
        {
            Amplitude.Instance.logEvent("league_end", new Dictionary<string, object>
            {
                {"result", leagueData.RewardIndex},
                {"league_id", leagueData.League},
            });
            // The last argument tells the window whether the menu is still open, and the top bar
            // is shown again only in that case.
            LeagueRewardWindow.ShowStatic(leagueData.League, leagueData.RewardIndex, prevLeague, instance != null);
            if (instance != null)
            {
                ScreenController.Show<HungarTopBar>();
            }
        }
        Debug.Log("League and Reward gotten: " + leagueData.League + ", " + leagueData.RewardGain + ", " + leagueData.RewardIndex);
    }

    /// <summary>
    /// Tutorial steps below 5, and step 5 (which advances to 6), load the Tutorial scene with the
    /// first Deathmatch mission; First throws if no such mission exists. Steps 8 and 10 advance by
    /// one and continue with the normal launch.
    /// </summary>
    public void StartMission()
    {
        if (HungarTutorial.isActive)
        {
            if (HungarTutorial.Step < 5)
            {
                StaticData.CurrentScene = "Tutorial";
                StaticData.CurrentMission = MissionData.Missions.First(x => x.Type == Mission.MissionType.Deathmatch).ID;
                StaticController.LoadLevel.LoadScene();
                return;
            }

            if (HungarTutorial.Step == 5)
            {
                HungarTutorial.Step = 6;
                StaticData.CurrentScene = "Tutorial";
                StaticData.CurrentMission = MissionData.Missions.First(x => x.Type == Mission.MissionType.Deathmatch).ID;
                StaticController.LoadLevel.LoadScene();
                return;
            }
            if (HungarTutorial.Step == 8)
                HungarTutorial.Step = 9;

            if (HungarTutorial.Step == 10)
                HungarTutorial.Step = 11;
        }
        // Premium players skip fuel. A player short of fuel during the tutorial launches without
        // being charged; otherwise the fuel window opens and the launch stops.
        if (!StaticData.IsPremium)
        {
            if (PlayerInfo.Check(PlayerInfo.Param.Fuel, MissionData.Missions[StaticData.CurrentMission].FuelCost))
            {
                PlayerInfo.Add(PlayerInfo.Param.Fuel, -MissionData.Missions[StaticData.CurrentMission].FuelCost);
                Amplitude.Instance.logEvent("spend_fuel",
                    new Dictionary<string, object>()
                    {
                        {"type", MissionData.Missions[StaticData.CurrentMission].Type.ToString()},
                        {"value", MissionData.Missions[StaticData.CurrentMission].FuelCost},
                        {"remain", PlayerInfo.Get(PlayerInfo.Param.Fuel)}
                    });
            }
            else
            {
                if (!HungarTutorial.isActive)
                {
                    ScreenController.Show<FuelInfoWindow>();
                    Amplitude.Instance.logEvent("fuel_not_enough", new Dictionary<string, object>
                    {
                        {"remain", PlayerInfo.Get(PlayerInfo.Param.Fuel)},
                    });
                    
                    return;
                }
            }
        }

        StaticData.CurrentScene = MissionData.Missions[StaticData.CurrentMission].LevelName;
        // Past step 10, the scene loads as the callback of the bot-parameter request; the cast
        // binds to Value - 1 before doubling, so a mission Value of 3 asks for 4.
        if (HungarTutorial.GetStep() > 10)
        {
            ConnectingWindow.Show(Localizator.s("connecting").ToUpper());
            if (HungarTutorial.GetStep() >= HungarTutorial.LastStep)
                DataBaseManager.SendPlayerInfo();
            DataBaseManager.GetBotsParams(StaticData.PlayerParams.Level, (int)(MissionData.Missions[StaticData.CurrentMission].Value - 1) * 2, StaticController.LoadLevel.LoadScene);
        }
        else
            StaticController.LoadLevel.LoadScene();
        // Cleared so that a league callback arriving after this point treats the menu as gone.
        instance = null;
    }

    /// <summary>
    /// Launches a chosen map. Early tutorial steps go to the Tutorial scene without setting
    /// CurrentMission, and this path never charges fuel.
    /// </summary>
    public void StartMission(int mission)
    {
        if (HungarTutorial.isActive)
        {
            if (HungarTutorial.Step < 5)
            {
                StaticData.CurrentScene = "Tutorial";
                StaticController.LoadLevel.LoadScene();
                return;
            }

            if (HungarTutorial.Step == 5)
            {
                HungarTutorial.Step = 6;
                StaticData.CurrentScene = "Tutorial";
                StaticController.LoadLevel.LoadScene();
                return;
            }
            if (HungarTutorial.Step == 10)
                HungarTutorial.Step = 11;
        }

        StaticData.CurrentMission = mission;
        StaticData.CurrentScene = MissionData.Missions[StaticData.CurrentMission].LevelName;
        Amplitude.Instance.logEvent("map_select", new Dictionary<string, object>() { { "id", StaticData.CurrentMission } });
        StaticController.LoadLevel.LoadScene();
    }

    public void Settings()
    {
        SettingsWindow.Show();
    }

    private void OnApplicationQuit()
    {
        StaticData.Save();
    }

    public void SendAnalitics(string eventName)
    {
        Amplitude.Instance.logEvent(eventName);
    }

    /// <summary>
    /// No ad during the tutorial or for premium players. Above level 2, every third attempt
    /// (counter 2, 5, 8, …) is a rewarded video and the rest are interstitials; the counter
    /// advances only when an ad is attempted.
    /// </summary>
    public static void ShowAd()
    {
        if (HungarTutorial.GetStep() < HungarTutorial.LastStep || StaticData.IsPremium)
            return;

        if (StaticData.PlayerParams.Level > 2 && _adCounter % 3 == 2)
            DordevelLocator.getPlugin().ShowRewardedVideoAd(null, null);
        else
            DordevelLocator.getPlugin().ShowInterstitial();
        LastAdShow = SynchronizedTime.Time;
        _adCounter++;
    }

    /// <summary>
    /// Besides clearing the instance, stops all timers and pushes saved prefs to the cloud when the
    /// menu is destroyed.
    /// </summary>
    private void OnDestroy()
    {
        instance = null;
        Timer.StopAll();
        SavePrefs.SaveToCloud();
    }

    public void DebugSendToServerOne()
    {
    }

    public void DebugSendToServerTwo()
    {
    }

    public void DebugSendToServerThree()
    {
    }
}

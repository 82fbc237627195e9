/*
 * Sends the player's profile to Amplitude as user properties. SetParams sends the full set and, on
 * its first call, subscribes to PlayerInfo.OnParamChanged so that later changes to money,
 * crystals, fuel and experience are resent one at a time. The Refresh methods resend small groups
 * of properties without subscribing. The static initialized flag is the only shared state, and it
 * keeps the subscription from being added twice.
 */
using UnityEngine;
using UnityEngine.Events;

public static class AmplitudeParams
{
    /// <summary>
    /// Set by the first Init call and never cleared, so the listener is added at most once and each
    /// change is not sent twice.
    /// </summary>
    private static bool initialized = false;

    private static void Init()
    {
        if (initialized)
            return;
        initialized = true;
        // The listener ignores the value it is passed and reads the current value through
        // PlayerInfo.Get. Parameter types not listed in the switch are ignored.
        PlayerInfo.OnParamChanged.AddListener((type, value) =>
        {
            switch (type)
            {
                case PlayerInfo.Param.Money:
                    Amplitude.Instance.setUserProperty("money", PlayerInfo.Get(PlayerInfo.Param.Money));
                    break;

                case PlayerInfo.Param.PremiumMoney:
                    Amplitude.Instance.setUserProperty("crystals", PlayerInfo.Get(PlayerInfo.Param.PremiumMoney));
                    break;

                case PlayerInfo.Param.Fuel:
                    Amplitude.Instance.setUserProperty("fuel", PlayerInfo.Get(PlayerInfo.Param.Fuel));
                    break;

                case PlayerInfo.Param.Experience:
                    // Experience is sent as a running total: the AllExpToLevel value for the
                    // current level plus PlayerInfo's experience. For example, 1000 plus 250 gives
                    // 1250.
                    Amplitude.Instance.setUserProperty("experience", Constants.AllExpToLevel(StaticData.PlayerParams.Level) + PlayerInfo.Get(PlayerInfo.Param.Experience));
                    break;
            }
        });
    }

    public static void SetParams()
    {
        // Init runs first so that the listener is in place; later calls to SetParams return from
        // Init at once.
        Init();
        Amplitude.Instance.setUserProperty("name", StaticData.PlayerParams.Name);
        Amplitude.Instance.setUserProperty("country", StaticData.PlayerParams.Region);
        Amplitude.Instance.setUserProperty("level", StaticData.PlayerParams.Level);
        // The best tank is the one with the highest Class, and ties go to the higher IdInClass.
        // For example, tanks (2,1), (3,0) and (3,4) give "3.4". With no bought tanks, "0.0" is
        // sent.
        int playerBestTankLvl = 0;
        int playerBestTankIdInClass = 0;
        for (int i = 0; i < StaticData.BoughtTanks.Count; i++)
        {
            TankParams tankData = TankParamsList.GetTank(StaticData.BoughtTanks[i]);
            if (tankData.Class > playerBestTankLvl)
            {
                playerBestTankLvl = tankData.Class;
                playerBestTankIdInClass = tankData.IdInClass;
            }
            else
            {
                if (tankData.Class == playerBestTankLvl && playerBestTankIdInClass < tankData.IdInClass)
                    playerBestTankIdInClass = tankData.IdInClass;
            }
        }
        Amplitude.Instance.setUserProperty("tank_level", playerBestTankLvl + "." + playerBestTankIdInClass);
        Amplitude.Instance.setUserProperty("premium_active", StaticData.IsPremium);
        float deathCount = PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.Death);
        // When there are no deaths, the divisor falls back to 1, so 5 kills and 0 deaths give a kd
        // of 5 instead of a division by zero.
        Amplitude.Instance.setUserProperty("kd", PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.DeathMatchKill) / (deathCount > 0 ? deathCount : 1f));
        float bulletCount = PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.BulletShot);
        // Accuracy uses the same guard: with zero shots recorded, it is hits divided by 1.
        Amplitude.Instance.setUserProperty("accuracy", PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.BulletHit) / (bulletCount > 0 ? bulletCount : 1f));
        Amplitude.Instance.setUserProperty("experience", Constants.AllExpToLevel(StaticData.PlayerParams.Level) + PlayerInfo.Get(PlayerInfo.Param.Experience));
        Amplitude.Instance.setUserProperty("rank", RankList.GetRankInfo(StaticData.PlayerParams.Level).Name);
        Amplitude.Instance.setUserProperty("battles", PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.DeathMatchStart));
        Amplitude.Instance.setUserProperty("win_battles", PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.DeathMatchWon));
        Amplitude.Instance.setUserProperty("money", PlayerInfo.Get(PlayerInfo.Param.Money));
        Amplitude.Instance.setUserProperty("crystals", PlayerInfo.Get(PlayerInfo.Param.PremiumMoney));
        Amplitude.Instance.setUserProperty("fuel", PlayerInfo.Get(PlayerInfo.Param.Fuel));
        Amplitude.Instance.setUserProperty("inapp_done", StaticData.InappDone);
        Amplitude.Instance.setUserProperty("league_level", StaticData.PlayerParams.League);
        // -1 is sent when PlayerPrefs holds no value under this key.
        Amplitude.Instance.setUserProperty("league_place", PlayerPrefs.GetInt("LastCheckedLeaguePlace", -1));
        Amplitude.Instance.setUserProperty("root_device", Dordevel.RootChecker.IsRootedDevice());
        Amplitude.Instance.setUserProperty("verified_user", DataBasePing.IsVerifiedUser);
        Amplitude.Instance.setUserProperty("technologies_version", TechnologiesList.Instance.Version);
        Amplitude.Instance.setUserProperty("tankParams_version", TankParamsList.Instant.Version);
    }

    /// <summary>
    /// None of the Refresh methods call Init, so calling them alone never sets up the change
    /// listener.
    /// </summary>
    public static void RefreshName()
    {
        Amplitude.Instance.setUserProperty("name", StaticData.PlayerParams.Name);
        Amplitude.Instance.setUserProperty("country", StaticData.PlayerParams.Region);
    }

    public static void RefreshLeague()
    {
        Amplitude.Instance.setUserProperty("league_level", StaticData.PlayerParams.League);
        Amplitude.Instance.setUserProperty("league_place", PlayerPrefs.GetInt("LastCheckedLeaguePlace", -1));
    }

    public static void RefreshLevel()
    {
        Amplitude.Instance.setUserProperty("level", StaticData.PlayerParams.Level);
        Amplitude.Instance.setUserProperty("rank", RankList.GetRankInfo(StaticData.PlayerParams.Level).Name);
    }
}

/*
 * Runs the end-of-battle window as a lazily found or created singleton. ShowStatic is the entry
 * point: it computes the base rewards, applies the mission bonus to the stats, then picks the won
 * or lose layout and calls Show. Show pauses time, reads the boosted totals and fills the reward
 * columns, the stat texts and the medals. The player then picks NoBonus or WithBonus. A rewarded
 * video grants the doubled reward in AdShowed. Hide moves on to the week league window with the
 * final experience.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

using System.Collections.Generic;


public class GameWonWindow : ElementAnimator
{
    private static GameWonWindow instance;
    public GameObject WonTitle;
    public GameObject LoseTitle;

    public GameWonWindowMedals Medals;

    public GameWonRewardField LeftReward;
    public GameWonRewardField RightReward;
    public GameWonRewardField PremiumReward;

    public Text KillCount;
    public Text DeathCount;
    public Text AccuracyCount;
    public Text SniperHitCount;

    public Animator TokenField;
    public Text TokenCount;

    private GameStatsCounter _gameStatsCounter;
    private GameController _gameController;

    /// <summary>
    /// Snapshot of the totals taken in Show after the mission bonus has been applied. These values
    /// are granted by GetPremium and AdShowed, and _adExp is also what Hide passes on.
    /// </summary>
    private float _adMoney;
    private float _adCrystal;
    private float _adExp;

    /// <summary>
    /// _getReward blocks a second choice. _rewardVideoShowed records that the video reward was
    /// actually granted. RewardVideoClosed uses it to re-open the choice when a video closes
    /// without a reward.
    /// </summary>
    private bool _getReward;
    private bool _rewardVideoShowed;
    private int rewardMoney;
    private int rewardCrystal;
    private int rewardExperience;

    private bool missionRewardBonus;
    private float missionRewardBonusValue;

    /// <summary>
    /// adRequestTime and adRequest let the choice buttons work again while a video started by
    /// WithBonus is still reported as showing more than 2 seconds later.
    /// </summary>
    private float adRequestTime;
    private bool adRequest;

    private void Awake()
    {
        instance = this;
        Init(false);
        InstantHide();
    }

    private static void CheckInstance()
    {
        if (instance == null)
        {
            GenerateWindow();
        }
    }

    /// <summary>
    /// Uses a window already in the scene if there is one, and otherwise instantiates the prefab
    /// from Resources.
    /// </summary>
    private static void GenerateWindow()
    {
        instance = FindObjectOfType<GameWonWindow>();
        if (instance == null)
        {
            instance = Instantiate(Resources.Load("Prefab/Game/Windows/GameWonWindow") as GameObject).GetComponent<GameWonWindow>();
        }
    }

    private void OnDestroy()
    {
        instance = null;
    }

    private static void ShowWonStatic()
    {
        instance.ShowWon();
        instance.Show();
    }

    /// <summary>
    /// Must run before Show, because Show reads the reward fields set here. Outside the tutorial, a
    /// win adds 100 to MoneyGain and a loss adds 30, plus 10% of the score. With a score of 500 and
    /// a win, that is 100 and 50.
    /// </summary>
    public static void ShowStatic(bool won, GameController gameController)
    {
        CheckInstance();
        instance._gameController = gameController;
        instance._gameStatsCounter = GameController.GameStatsCounter;

        instance.missionRewardBonus = false;
        instance.missionRewardBonusValue = 0;
        if (!PolygonTutorial.isActive)
        {
            GameController.GameStatsCounter.Add(GameStatsCounter.StatType.MoneyGain, won ? 100f : 30f);
            GameController.GameStatsCounter.Add(GameStatsCounter.StatType.MoneyGain, DeathmatchStatistics.GetValue(WorldController.PlayerMachine, DeathmatchStatistics.StatParamType.Score) * 0.1f);
            instance.rewardMoney = (int)GameController.GameStatsCounter.GetStats(GameStatsCounter.StatType.MoneyGain);
            instance.rewardCrystal = (int) GameController.GameStatsCounter.GetStats(GameStatsCounter.StatType.PremiunMoneyGain);
            instance.rewardExperience = (int)DeathmatchStatistics.GetValue(WorldController.PlayerMachine, DeathmatchStatistics.StatParamType.Score);

            // rewardMoney and rewardExperience are captured before the bonus is applied. With a
            // coefficient of 0.5 and a score of 500, the score gains 250 and MoneyGain gains 25.
            // Show's snapshot then reads the larger totals, such as experience 750, as the boosted
            // values.
            instance.missionRewardBonusValue = MissionData.Missions[StaticData.CurrentMission].BonusRewardCoef;
            if (instance.missionRewardBonusValue != 0)
            {
                instance.missionRewardBonus = true;
                var bonus = DeathmatchStatistics.GetValue(WorldController.PlayerMachine, DeathmatchStatistics.StatParamType.Score) * instance.missionRewardBonusValue;
                DeathmatchStatistics.AddValue(WorldController.PlayerMachine, DeathmatchStatistics.StatParamType.Score, bonus);
                GameController.GameStatsCounter.Add(GameStatsCounter.StatType.MoneyGain, bonus * 0.1f);
            }

        }
        else
        {
            instance.rewardMoney = (int)GameController.GameStatsCounter.GetStats(GameStatsCounter.StatType.MoneyGain);
            instance.rewardCrystal = (int)GameController.GameStatsCounter.GetStats(GameStatsCounter.StatType.PremiunMoneyGain);
            instance.rewardExperience = (int)DeathmatchStatistics.GetValue(WorldController.PlayerMachine, DeathmatchStatistics.StatParamType.Score);
        }
        FightMedals.SendBattleAnalitic(won ? "win" : "lose");
        FightMedals.WriteMedalsToStat();

        // Resets the ad guard and starts its 2-second window from unscaled time, because game time
        // is paused while the window is open.
        instance.adRequest = false;
        instance.adRequestTime = Time.unscaledTime;


        if (won)
        {
            ShowWonStatic();
        }
        else
        {
            ShowLoseStatic();
        }
    }

    private static void ShowLoseStatic()
    {
        instance.ShowLose();
        instance.Show();
    }

    private void ShowWon()
    {
        WonTitle.SetActive(true);
        LoseTitle.SetActive(false);
        if (!PolygonTutorial.isActive)
        {
            PlayerInfo.Add(PlayerInfo.Param.DeathmatchToken, 1);
            TokenCount.text = PlayerInfo.Get(PlayerInfo.Param.DeathmatchToken).ToString("F0");

            // The won layout also shows the token field and hides it again after 4 timer units,
            // then starts whichever reward columns Show activated.
            OnShow = () =>
            {
                TokenField.Play("GameWonTokenShow2");
                Timer.StartTimer(4, () => TokenField.Play("GameWonTokenHide2"));

                if (StaticData.IsPremium)
                    PremiumReward.StartAnimation();
                else
                {
                    LeftReward.StartAnimation();
                    RightReward.StartAnimation();
                }
            };


            // The DeathMatchWon stat counts only once the tutorial has passed step 10. The
            // Immortal achievement is refreshed only when the player has zero recorded deaths.
            if (HungarTutorial.GetStep() > 10)
                PlayerStatsCounter.AddStat(PlayerStatsCounter.StatType.DeathMatchWon, 1);
            AchivmentsManager.RefreshAchivment(AchivmentsManager.Achivment.AchivmentType.FirstBlood);
            if (DeathmatchStatistics.GetValue(WorldController.PlayerMachine, DeathmatchStatistics.StatParamType.Death) == 0)
            {
                AchivmentsManager.RefreshAchivment(AchivmentsManager.Achivment.AchivmentType.Immortal);
            }
        }
        else
        {
            OnShow = () =>
            {
                if (StaticData.IsPremium)
                    PremiumReward.StartAnimation();
                else
                {
                    LeftReward.StartAnimation();
                    RightReward.StartAnimation();
                }
            };
        }
    }

    private void ShowLose()
    {
        WonTitle.SetActive(false);
        LoseTitle.SetActive(true);
        OnShow = () =>
        {
            if (StaticData.IsPremium)
                PremiumReward.StartAnimation();
            else
            {
                LeftReward.StartAnimation();
                RightReward.StartAnimation();
            }
        };
    }

    public override void Show()
    {
        // Stops game time for everything scaled by it. Tweens and timers in this window rely on
        // unscaled updates. Outside the polygon tutorial, step 11 advances the saved tutorial step
        // to 12 and step 9 advances it to 10.
        Time.timeScale = 0f;
        if (!PolygonTutorial.isActive)
        {
            if (HungarTutorial.GetStep() == 11)
                Dordevel.SavePrefs.SetInt("HungarTutorial", 12, false);
            else
            {
                if (HungarTutorial.GetStep() == 9)
                {
                    Dordevel.SavePrefs.SetInt("HungarTutorial", 10, false);
                }
            }
        }
        _adMoney = _gameStatsCounter.GetStats(GameStatsCounter.StatType.MoneyGain);
        _adCrystal = _gameStatsCounter.GetStats(GameStatsCounter.StatType.PremiunMoneyGain);
        _adExp = DeathmatchStatistics.GetValue(WorldController.PlayerMachine, DeathmatchStatistics.StatParamType.Score);
        if (StaticData.IsPremium)
        {
            LeftReward.gameObject.SetActive(false);
            RightReward.gameObject.SetActive(false);
            // Premium players see a single column with doubled money and experience. The others
            // get a base column on the left and a doubled column on the right. Both receive the
            // multiplier as coefficient plus one, so a coefficient of 0.5 shows "X 1.5".
            PremiumReward.Show(rewardMoney * 2, rewardCrystal, rewardExperience * 2, missionRewardBonus, instance.missionRewardBonusValue + 1, (int)_adMoney * 2, (int)_adCrystal * 2 + 1, (int)_adExp * 2);
        }
        else
        {
            PremiumReward.gameObject.SetActive(false);
            LeftReward.Show(rewardMoney, rewardCrystal, rewardExperience, missionRewardBonus, instance.missionRewardBonusValue + 1, (int)_adMoney, (int)_adCrystal, (int)_adExp);
            RightReward.Show(rewardMoney * 2, rewardCrystal, rewardExperience * 2, missionRewardBonus, instance.missionRewardBonusValue + 1, (int)_adMoney * 2, (int)_adCrystal * 2 + 1, (int)_adExp * 2);
        }
        // During the tutorial, or before the saved step reaches 13, the doubled column is hidden
        // and the base column is centred horizontally. Only then is no "ad_request" event logged.
        if (PolygonTutorial.isActive || Dordevel.SavePrefs.GetInt("HungarTutorial", 0, false) < 13)
        {
            RightReward.gameObject.SetActive(false);
            Vector3 pos = LeftReward.transform.position;
            pos.x = transform.position.x;
            LeftReward.transform.position = pos;
        }
        else
        {
            if (!StaticData.IsPremium)
                Amplitude.Instance.logEvent("ad_request", new Dictionary<string, object> { { "type", "x2" } });
        }

        KillCount.text = _gameStatsCounter.GetStats(GameStatsCounter.StatType.DuelTanksDestroyed).ToString("F0");
        DeathCount.text = _gameStatsCounter.GetStats(GameStatsCounter.StatType.Deaths).ToString("F0");
        // The shot-count check avoids dividing by zero. Shots and hits are added to the lifetime
        // player stats only when shots were fired. For example, 30 hits from 40 shots shows as 75%
        // under P0.
        if (_gameStatsCounter.GetStats(GameStatsCounter.StatType.ShootCount) > 0)
        {
            AccuracyCount.text = (_gameStatsCounter.GetStats(GameStatsCounter.StatType.HitCount) / _gameStatsCounter.GetStats(GameStatsCounter.StatType.ShootCount)).ToString("P0");
            PlayerStatsCounter.AddStat(PlayerStatsCounter.StatType.BulletShot, _gameStatsCounter.GetStats(GameStatsCounter.StatType.ShootCount));
            PlayerStatsCounter.AddStat(PlayerStatsCounter.StatType.BulletHit, _gameStatsCounter.GetStats(GameStatsCounter.StatType.HitCount));
        }
        else
        {
            AccuracyCount.text = 0.ToString("P0");
        }
        SniperHitCount.text = _gameStatsCounter.GetStats(GameStatsCounter.StatType.SniperDamage).ToString("F0");

        Medals.Show(FightMedals.GetMedalsCounter(), FightMedals.GetMedalsSprite());

        BotDifficulty.UpdateMatchHistory((int)_gameStatsCounter.GetStats(GameStatsCounter.StatType.DuelTanksDestroyed), (int)_gameStatsCounter.GetStats(GameStatsCounter.StatType.Deaths));

        _getReward = false;
        base.Show();
        if (StaticController.CameraBlur != null)
        {
            StaticController.CameraBlur.blurSize = 0;
            StaticController.CameraBlur.enabled = true;
            // Blur starts at 0 and is enabled. The timer's progress callback sets the size to (1 -
            // time / ShowTime) * 2.5, so halfway through it is 1.25, and the completion callback
            // sets it to 2.5.
            Timer.StartTimer(ShowTime, () => StaticController.CameraBlur.blurSize = 2.5f, true, time => StaticController.CameraBlur.blurSize = (1 - time / ShowTime) * 2.5f);
        }
        WorldController.FightUi.TopPanel.Hide();
        WorldController.FightUi.TopPanel.TimerField.Hide();
    }

    /// <summary>
    /// Grants the snapshot money and experience once, then hides after one unscaled second.
    /// </summary>
    public void GetPremium()
    {
        if (_getReward) return;
        PlayerInfo.Add(PlayerInfo.Param.Money, _adMoney);
        PlayerInfo.Add(PlayerInfo.Param.Experience, _adExp);
        DOVirtual.DelayedCall(1, Hide).SetUpdate(true);
        _getReward = true;
    }

    /// <summary>
    /// Once a choice has been made, this only proceeds when an ad was requested, no reward was
    /// granted, and the video is no longer reported as showing or 2 seconds have passed since the
    /// request. Otherwise it returns.
    /// </summary>
    public void NoBonus()
    {
        if (_getReward)
        {
            if (adRequest)
            {
                if (_rewardVideoShowed || (Dordevel.DordevelLocator.getPlugin().IsRewardedVideoShowing && Time.unscaledTime - adRequestTime < 2f))
                    return;
            }
            else
                return;
        }
        // The base column slides to the window's centre x and the doubled column slides 1200 units
        // to the right. Hide runs one second after the slide finishes.
        Vector3 pos = LeftReward.transform.position;
        pos.x = transform.position.x;
        LeftReward.transform.DOMove(pos, 0.5f).SetUpdate(true).OnComplete(() => { DOVirtual.DelayedCall(1, Hide); });
        pos = RightReward.transform.position;
        pos.x += 1200;
        RightReward.transform.DOMove(pos, 0.5f).SetUpdate(true);

        _getReward = true;
    }

    public void WithBonus()
    {
        // Uses the same guard as NoBonus. If no rewarded video is loaded, a popup is shown and the
        // choice stays open. When a video starts, the choice is locked and the request time is
        // recorded.
        if (_getReward && (!adRequest || _rewardVideoShowed || (Dordevel.DordevelLocator.getPlugin().IsRewardedVideoShowing && Time.unscaledTime - adRequestTime < 2f)))
            return;
        Amplitude.Instance.logEvent("ad_show", new Dictionary<string, object> { { "type", "x2" } });
        if (!Dordevel.DordevelLocator.getPlugin().IsRewardedVideoLoaded)
        {
            PopupWindow.Show(Localizator.s("video_ad"), Localizator.s("video_ad_not_ready"), 1);
            return;
        }
        _rewardVideoShowed = false;
        Dordevel.DordevelLocator.getPlugin().ShowRewardedVideoAd((AdShowed), RewardVideoClosed);
        adRequestTime = Time.unscaledTime;
        adRequest = true;
        _getReward = true;
    }

    /// <summary>
    /// A video closed without a reward unlocks the choice so the player can pick again.
    /// </summary>
    private void RewardVideoClosed()
    {
        if (!_rewardVideoShowed) _getReward = false;
    }

    /// <summary>
    /// Reward callback for the video. It grants the snapshot money and experience, then mirrors
    /// NoBonus by centring the doubled column and sliding the base column 1200 units left before
    /// hiding.
    /// </summary>
    private void AdShowed()
    {
        _getReward = true;
        _rewardVideoShowed = true;
        Amplitude.Instance.logEvent("battle_reward_ad");
        PlayerInfo.Add(PlayerInfo.Param.Money, _adMoney);
        PlayerInfo.Add(PlayerInfo.Param.Experience, _adExp);

        Vector3 pos = RightReward.transform.position;
        pos.x = transform.position.x;
        RightReward.transform.DOMove(pos, 0.5f).SetUpdate(true).OnComplete(() => { DOVirtual.DelayedCall(1, Hide); });
        pos = LeftReward.transform.position;
        pos.x -= 1200;
        LeftReward.transform.DOMove(pos, 0.5f).SetUpdate(true);
    }

    public override void Hide()
    {
        DataBasePing.ForceCheck();
        // Experience is doubled for the league window when the video reward was granted or the
        // player is premium. Once that window finishes, control returns to the game controller's
        // Hungar.
        base.Hide(() => FightUI.WeekLeagueWindow.Show(_adExp * ((_rewardVideoShowed || StaticData.IsPremium) ? 2 : 1), () => _gameController.Hungar()));
    }
}

/*
 * Shows the end-of-match result screen and walks the player through it. Each public Show entry
 * point first freezes game time while fading this window in and the fight UI out. It then runs one
 * of three flows: a mission win that reveals a medal and a chest, a mission loss that shows a
 * message, or a duel result that counts up experience. Win and loss both end in Reward, where the
 * player picks a plain or an ad-doubled reward. The chosen amounts then fly into the top bar
 * counters, and the screen ends in either the restart window or Hungar. All stages share one tween
 * slot (_currentSequence) and step counters that both tween completions and UI button handlers
 * advance, so each step runs once whichever fires first.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Dordevel;

public class GameRewardWindow : MonoBehaviour {
    /// <summary>
    /// Set by Awake, cleared by OnDestroy and resolved lazily by CheckInstance, so the static Show
    /// methods can be called before any window exists in the scene.
    /// </summary>
    private static GameRewardWindow instance;
    public CanvasGroup WindowCanvasGroup;
    public ShowHideMove RewardWindow;
    public ShowHideMove RestartWindow;
    public ShowHideMove WonWindow;
    public ShowHideMove DuelWindow;
    public CanvasGroup LoseWindow;
    public Image Medal;
    public Image Case;
    public GameObject WonTop;
    public Text LoseMessage;
    public GameObject LoseTop;
    public Transform LeftReward;
    public Transform RightReward;
    public Text[] NoBonus;
    public Text[] WithBonus;
    public ShowHideMove TopBar;
    public Text TopBarSilverIndicator;
    public Text TopBarGoldIndicator;
    public Text TopBarSilverIncrement;
    public Text TopBarGoldIncrement;
    public Transform NoBonusLight;
    public Transform WithBonusLight;

    public Image DuelMedal;
    public Sprite[] DuelMedalSprite;
    public Text ExpTextWon;
    public Text ExpTextLose;
    public GameObject ExpWon;
    public GameObject ExpLose;
    public GameObject DuelHeadWon;
    public GameObject DuelHeadLose;
    public GameObject DuelHeadDraw;


    /// <summary>
    /// Start positions are read from the authored layout on the first show and reused afterwards,
    /// because the animations move these transforms away from their resting spots; Vector3.zero
    /// doubles as the "not captured yet" marker.
    /// </summary>
    private Vector3 _medalStartPosition;
    private Vector3 _caseStartPosition;
    private Vector3 _duelMedalStartPosition;


    /// <summary>
    /// Step index shared by WonNext (medal, chest, then Reward) and GetReward (slide panel, count,
    /// finish); both Won and Reward reset it to 0.
    /// </summary>
    private int _showStep = 0;

    /// <summary>
    /// The one running animation; each stage kills it before building a new one, and Kill(true)
    /// completes it first so its OnComplete still runs.
    /// </summary>
    private Sequence _currentSequence;
    /// <summary>
    /// Rows are 0 money, 1 experience and 2 premium money; column 0 holds the plain amount and
    /// column 1 the bonus amount. The row count comes from NoBonus.Length, so NoBonus needs at
    /// least three entries and WithBonus at least as many as NoBonus.
    /// </summary>
    private int[,] _rewards;
    private bool _lose;
    private Vector3 _rewardLeftPosition;
    private CanvasGroup _fightUiCanvasGroup;
    /// <summary>
    /// Becomes true after the first bonus press, so a second press goes straight on with whatever
    /// bonus state holds.
    /// </summary>
    private bool _waitVideoAd;
    private bool _bonusReward;
    private int _duelStep = 0;
    /// <summary>
    /// Top bar counters start at the current balance minus the plain reward and count up by the
    /// granted amount in GetReward.
    /// </summary>
    private int _moneyCounterStartValue;
    private int _premiumMoneyCounterStartValue;
    private Vector3 _topBarIncrementPosition;
    private Color _topBarIncrementShowColor;
    private Color _topBarIncrementHideColor;
    private Vector3 _bonusLightPosition;
    /// <summary>
    /// Guards the final step of each flow so that a skip press and a tween completion arriving
    /// together cannot run it twice; each stage sets it back to false when it starts.
    /// </summary>
    private bool _lastCounter;

    /// <summary>
    /// Keeps the authored left-panel position; Reward mirrors its x to place the right panel and
    /// zeroes it to center a lone panel.
    /// </summary>
    private void Awake() {
        instance = this;
        _rewardLeftPosition = LeftReward.localPosition;
    }

    private static void CheckInstance() {
        if (instance == null) {
            GenerateWindow();
        }
    }

    /// <summary>
    /// Uses an existing window in the scene if there is one, otherwise instantiates the prefab from
    /// Resources; the new object's Awake also assigns instance.
    /// </summary>
    private static void GenerateWindow() {
        instance = FindObjectOfType<GameRewardWindow>();
        if (instance == null) {
            instance = Instantiate(Resources.Load("Prefab/Game/Windows/GameRewardWindow") as GameObject).GetComponent<GameRewardWindow>();
        }
    }

    private void OnDestroy() {
        instance = null;
    }

    /// <summary>
    /// Relies on an instance already existing, since unlike the Show methods it does not call
    /// CheckInstance.
    /// </summary>
    public static void Hide() {
        instance.gameObject.SetActive(false);
    }

    /// <summary>
    /// Captures the layout values once and then resets every sub-window to hidden. It also clears
    /// their OnShow and OnHide handlers so callbacks from a previous result screen cannot fire in
    /// this one. Window alpha is set to 0 so the intro fade starts from invisible.
    /// </summary>
    private static void ShowPrepair() {
        CheckInstance();
        if (instance._medalStartPosition == Vector3.zero) {
            instance._medalStartPosition = instance.Medal.transform.localPosition;
        }
        if (instance._duelMedalStartPosition == Vector3.zero) {
            instance._duelMedalStartPosition = instance.DuelMedal.transform.localPosition;
        }
        if (instance._caseStartPosition == Vector3.zero) {
            instance._caseStartPosition = instance.Case.transform.localPosition;
        }
        if (instance._topBarIncrementPosition == Vector3.zero) {
            instance._topBarIncrementPosition = instance.TopBarSilverIncrement.transform.localPosition;
        }
        // A default Color is (0,0,0,0) and marks the colors as not captured yet. The hide color is
        // the show color with alpha 0, so the DOColor tweens in GetReward only fade transparency.
        if (instance._topBarIncrementShowColor == new Color()) {
            instance._topBarIncrementShowColor = instance.TopBarSilverIncrement.color;
            instance._topBarIncrementHideColor = instance.TopBarSilverIncrement.color;
            instance._topBarIncrementHideColor.a = 0;
        }
        if (instance._bonusLightPosition == Vector3.zero) {
            instance._bonusLightPosition = instance.NoBonusLight.transform.localPosition;
        }
        
        instance.RewardWindow.Init();
        instance.RewardWindow.InstantHide();
        instance.TopBar.Init();
        instance.TopBar.InstantHide();
        instance.RestartWindow.Init();
        instance.RestartWindow.InstantHide();
        instance.LoseWindow.gameObject.SetActive(false);
        instance.WonWindow.Init();
        instance.WonWindow.SetShowTime(0.6f);
        instance.WonWindow.InstantHide();
        instance.DuelWindow.Init();
        instance.DuelWindow.InstantHide();
        instance.RewardWindow.OnShow = null;
        instance.RewardWindow.OnHide = null;
        instance.RestartWindow.OnShow = null;
        instance.RestartWindow.OnHide = null;
        instance.WonWindow.OnShow = null;
        instance.WonWindow.OnHide = null;
        instance.DuelWindow.OnShow = null;
        instance.DuelWindow.OnHide = null;
        instance.gameObject.SetActive(true);
        instance.TopBarSilverIncrement.gameObject.SetActive(false);
        instance.TopBarGoldIncrement.gameObject.SetActive(false);
        instance.WindowCanvasGroup.alpha = 0;
        // Fetched on every show because the intro fade and the later deactivation both act on the
        // fight UI.
        instance._fightUiCanvasGroup = WorldController.FightUi.GetComponent<CanvasGroup>();
    }

    /// <summary>
    /// A draw goes through DuelLose with draw set to true, showing the draw header instead of the
    /// lose header.
    /// </summary>
    public static void ShowDuelDraw() {
        ShowPrepair();
        if (instance._currentSequence != null) {
            instance._currentSequence.Kill(true);
        }
        instance._currentSequence = DOTween.Sequence();
        // Over 4 seconds Time.timeScale eases to 0 while the two fades run alongside.
        // SetUpdate(true) makes the sequence run on unscaled time; without it the sequence would
        // stall as timeScale reaches 0. Time stays frozen until Hungar or Restart sets it back to
        // 1.
        instance._currentSequence.Append(DOTween.To(() => Time.timeScale, x => Time.timeScale = x, 0, 4).SetEase(Ease.InSine));
        instance._currentSequence.Join(instance.WindowCanvasGroup.DOFade(1, 4).SetEase(Ease.OutQuart));
        instance._currentSequence.Join(instance._fightUiCanvasGroup.DOFade(0, 4).SetEase(Ease.OutQuart));
        instance._currentSequence.SetUpdate(true);
        instance._currentSequence.OnComplete(() => {
            WorldController.FightUi.gameObject.SetActive(false);
            instance.DuelLose(true);
        });
    }

    /// <summary>
    /// Shares the freeze-and-fade intro of the other Show methods, then disables the fight UI and
    /// runs the duel win flow.
    /// </summary>
    public static void ShowDuelWon() {
        ShowPrepair();
        if (instance._currentSequence != null) {
            instance._currentSequence.Kill(true);
        }
        instance._currentSequence = DOTween.Sequence();
        instance._currentSequence.Append(DOTween.To(() => Time.timeScale, x => Time.timeScale = x, 0, 4).SetEase(Ease.InSine));
        instance._currentSequence.Join(instance.WindowCanvasGroup.DOFade(1, 4).SetEase(Ease.OutQuart));
        instance._currentSequence.Join(instance._fightUiCanvasGroup.DOFade(0, 4).SetEase(Ease.OutQuart));
        instance._currentSequence.SetUpdate(true);
        instance._currentSequence.OnComplete(() => {
            WorldController.FightUi.gameObject.SetActive(false);
            instance.DuelWon();
        });
    }

    /// <summary>
    /// Same intro; a plain duel loss passes draw as false.
    /// </summary>
    public static void ShowDuelLose() {
        ShowPrepair();
        if (instance._currentSequence != null) {
            instance._currentSequence.Kill(true);
        }
        instance._currentSequence = DOTween.Sequence();
        instance._currentSequence.Append(DOTween.To(() => Time.timeScale, x => Time.timeScale = x, 0, 4).SetEase(Ease.InSine));
        instance._currentSequence.Join(instance.WindowCanvasGroup.DOFade(1, 4).SetEase(Ease.OutQuart));
        instance._currentSequence.Join(instance._fightUiCanvasGroup.DOFade(0, 4).SetEase(Ease.OutQuart));
        instance._currentSequence.SetUpdate(true);
        instance._currentSequence.OnComplete(() => {
            WorldController.FightUi.gameObject.SetActive(false);
            instance.DuelLose(false);
        });
    }

    /// <summary>
    /// Same intro, then the mission win flow with medal and chest.
    /// </summary>
    public static void ShowWon() {
        ShowPrepair();
        if (instance._currentSequence != null) {
            instance._currentSequence.Kill(true);
        }
        instance._currentSequence = DOTween.Sequence();
        instance._currentSequence.Append(DOTween.To(() => Time.timeScale, x => Time.timeScale = x, 0, 4).SetEase(Ease.InSine));
        instance._currentSequence.Join(instance.WindowCanvasGroup.DOFade(1, 4).SetEase(Ease.OutQuart));
        instance._currentSequence.Join(instance._fightUiCanvasGroup.DOFade(0, 4).SetEase(Ease.OutQuart));
        instance._currentSequence.SetUpdate(true);
        instance._currentSequence.OnComplete(() => {
            WorldController.FightUi.gameObject.SetActive(false);
            instance.Won();
        });
    }

    /// <summary>
    /// Same intro; the message is passed through to Lose once the fade finishes.
    /// </summary>
    public static void ShowLose(string message) {
        ShowPrepair();
        if (instance._currentSequence != null) {
            instance._currentSequence.Kill(true);
        }
        instance._currentSequence = DOTween.Sequence();
        instance._currentSequence.Append(DOTween.To(() => Time.timeScale, x => Time.timeScale = x, 0, 4).SetEase(Ease.InSine));
        instance._currentSequence.Join(instance.WindowCanvasGroup.DOFade(1, 4).SetEase(Ease.OutQuart));
        instance._currentSequence.Join(instance._fightUiCanvasGroup.DOFade(0, 4).SetEase(Ease.OutQuart));
        instance._currentSequence.SetUpdate(true);
        instance._currentSequence.OnComplete(() => {
            WorldController.FightUi.gameObject.SetActive(false);
            instance.Lose(message);
        });
    }

    /// <summary>
    /// Resets the duel step and selects the win header and experience row. It parks the medal to
    /// the side at three times its start x and at triple scale, then awards one DeathmatchToken
    /// before the window appears. The medal sprite is copied from the mission Medal image.
    /// </summary>
    private void DuelWon() {
        _duelStep = 0;
        DuelHeadDraw.SetActive(false);
        DuelHeadLose.SetActive(false);
        DuelHeadWon.SetActive(true);
        ExpLose.SetActive(false);
        ExpTextWon.text = "0";
        ExpWon.SetActive(true);
        DuelMedal.gameObject.SetActive(false);
        DuelMedal.transform.localPosition = DuelWindow.transform.localPosition + new Vector3(_duelMedalStartPosition.x * 3, 0, 0);
        DuelMedal.transform.localScale = new Vector3(3, 3, 3);
        DuelMedal.sprite = Medal.sprite;
        PlayerInfo.Add(PlayerInfo.Param.DeathmatchToken, 1);
        // Runs once the duel window has finished showing: the medal slides and shrinks into place
        // over 0.3 s, pauses, and then the experience counter runs.
        DuelWindow.OnShow = () => {
            DuelMedal.gameObject.SetActive(true);
            _currentSequence = DOTween.Sequence();
            _currentSequence.Append(DuelMedal.transform.DOLocalMove(_duelMedalStartPosition, 0.3f, false));
            _currentSequence.Join(DuelMedal.transform.DOScale(1, 0.3f));
            _currentSequence.AppendInterval(0.3f);
            var reward = (int)GameController.GameStatsCounter.GetStats(GameStatsCounter.StatType.ExperienceGain);
            // Counter duration is reward/100 seconds up to 100 points and a flat 3 seconds above
            // that. For example, 50 XP takes 0.5 s, 100 XP takes 1 s and 101 XP takes 3 s.
            var time = reward > 100 ? 3 : reward / 100f;
            _currentSequence.Append(DOTween.To(() => 0, x => { ExpTextWon.text = x.ToString(); }, reward, time));
            _currentSequence.AppendInterval(0.1f);
            // Snaps the medal and the text to their final values so that an early Kill(true) from
            // a skip leaves a correct display. If the player has not pressed skip yet (_duelStep
            // 0), it advances on its own.
            _currentSequence.OnComplete(() => {
                DuelMedal.transform.localPosition = _duelMedalStartPosition;
                DuelMedal.transform.localScale = Vector3.one;
                ExpTextWon.text = reward.ToString();
                if (_duelStep == 0) {
                    DuelSkip();
                }
            });
            _currentSequence.SetUpdate(true);
            _currentSequence.Play();
            _lastCounter = false;
        };
        DuelWindow.Show();
    }

    /// <summary>
    /// Same flow as DuelWon without the medal or a token; draw chooses between the draw and lose
    /// headers.
    /// </summary>
    private void DuelLose(bool draw) {
        _duelStep = 0;
        DuelHeadDraw.SetActive(draw);
        DuelHeadLose.SetActive(!draw);
        DuelHeadWon.SetActive(false);
        ExpLose.SetActive(true);
        ExpTextLose.text = "0";
        ExpWon.SetActive(false);
        DuelMedal.gameObject.SetActive(false);
        DuelWindow.OnShow = () => {
            _currentSequence = DOTween.Sequence();
            _currentSequence.AppendInterval(0.1f);
            var reward = (int)GameController.GameStatsCounter.GetStats(GameStatsCounter.StatType.ExperienceGain);
            var time = reward > 100 ? 3 : reward / 100f;
            _currentSequence.Append(DOTween.To(() => 0, x => { ExpTextLose.text = x.ToString(); }, reward, time));
            _currentSequence.AppendInterval(0.1f);
            _currentSequence.OnComplete(() => {
                ExpTextLose.text = reward.ToString();
                if (_duelStep == 0) {
                    DuelSkip();
                }
            });
            _currentSequence.SetUpdate(true);
            _currentSequence.Play();
            _lastCounter = false;
        };
        DuelWindow.Show();
    }

    /// <summary>
    /// Serves as both the skip button and the automatic advance. The step is incremented before
    /// Kill(true), so the killed sequence's OnComplete sees a changed _duelStep and does not call
    /// DuelSkip again. For example, pressing skip during the counter gives step 1, the counter's
    /// completion sees 1 rather than 0, and only the 3-second wait starts.
    /// </summary>
    public void DuelSkip() {
        _duelStep++;
        if (_currentSequence != null) {
            _currentSequence.Kill(true);
        }
        if (_duelStep == 1) {
            // Step 1 waits 3 unscaled seconds and then advances to step 2 by itself, unless a
            // second press already moved the step past 1.
            _currentSequence = DOTween.Sequence();
            _currentSequence.AppendInterval(3);
            _currentSequence.OnComplete(() => {
                if (_duelStep == 1) {
                    DuelSkip();
                }
            });
            _currentSequence.SetUpdate(true);
            _currentSequence.Play();
        } else if (_duelStep >= 2 && _lastCounter == false) {
            _lastCounter = true;
            HungarController.ShowAd();
            DuelWindow.Hide();
            RestartWindow.Show();
        }
    }
    
    /// <summary>
    /// Awards one DeathmatchToken and picks the displayed chest by weighted random over the
    /// mission's RewardChests. It then parks the medal and chest off to the side at triple scale,
    /// saves, and starts the WonNext chain once the window is shown.
    /// </summary>
    private void Won() {
        _lose = false;
        PlayerInfo.Add(PlayerInfo.Param.DeathmatchToken, 1);
        float totalChanse = 0;
        var chanse = new float[ MissionData.Missions[StaticData.CurrentMission].RewardChests.Length];
        // Builds cumulative weights; chances 10, 30 and 60 give [10, 40, 100].
        for (int i = 0; i < MissionData.Missions[StaticData.CurrentMission].RewardChests.Length; i++) {
            totalChanse += MissionData.Missions[StaticData.CurrentMission].RewardChests[i].Chance;
            chanse[i] = totalChanse;
        }
        // With the weights above, a roll of 25 selects index 1, the first cumulative value greater
        // than the roll. If no cumulative value exceeds the roll, as with an empty list or
        // all-zero chances, the chest stays ChestList.Chests[0].
        var chanceResult = UnityEngine.Random.Range(0, totalChanse);
        var chest = ChestList.Chests[0];
        for (int i = 0; i < chanse.Length; i++) {
            if (chanse[i] > chanceResult) {
                chest = ChestList.Chests[ (int) MissionData.Missions[StaticData.CurrentMission].RewardChests[i].Chest];
                break;
            }
        }

        // When the "HungarTutorial" pref is at 2, it moves to 3 and the training chest overrides
        // the random pick, so this happens on one win only.
        if (SavePrefs.GetInt("HungarTutorial", 0, false) == 2) {
            SavePrefs.SetInt("HungarTutorial", 3, false);
            chest = ChestList.GetChest("TrainingChest01");
        }
        // Only the chest's icon is used here.
        Case.sprite = chest.Icon;
        Medal.transform.localPosition = WonWindow.transform.localPosition + new Vector3(_medalStartPosition.x * 3, 0, 0);
        Case.transform.localPosition = WonWindow.transform.localPosition + new Vector3(_caseStartPosition.x * 3, 0, 0);
        Medal.transform.localScale = new Vector3(3, 3, 3);
        Case.transform.localScale = new Vector3(3, 3, 3);
        _showStep = 0;
        WonWindow.OnShow = WonNext;
        WonWindow.Show();
        StaticData.Save();
        SoundManager.Play("victory", false);
        _lastCounter = false;
    }

    /// <summary>
    /// Advances the win reveal one step per call. WonWindow.OnShow calls it first, and each step's
    /// sequence calls it again on completion. Kill() without completion means a call made
    /// mid-animation cancels the running step without firing its OnComplete, so the chain moves
    /// forward only once.
    /// </summary>
    public void WonNext() {
        if (_currentSequence != null) {
            _currentSequence.Kill();
        }
        switch (_showStep) {
            case 0:
                // Step 0 moves the medal to x = 0 at its resting height while shrinking from 3 to
                // 1, holds, slides to its resting spot and holds again.
                _currentSequence = DOTween.Sequence();
                _currentSequence.Append(Medal.transform.DOLocalMove(new Vector3(0, _medalStartPosition.y, _medalStartPosition.z), 0.3f, false));
                _currentSequence.Join(Medal.transform.DOScale(1, 0.3f));
                _currentSequence.AppendInterval(0.3f);
                _currentSequence.Append(Medal.transform.DOLocalMove(_medalStartPosition, 0.5f, false));
                _currentSequence.AppendInterval(0.5f);
                _currentSequence.OnComplete(WonNext);
                _currentSequence.SetUpdate(true);
                _currentSequence.Play();
                break;
            case 1:
                // Snaps the medal to its final state in case step 0 was cut short, then gives the
                // chest the same center-and-settle animation.
                Medal.transform.localPosition = _medalStartPosition;
                Medal.transform.localScale = Vector3.one;
                _currentSequence = DOTween.Sequence();
                _currentSequence.Append(Case.transform.DOLocalMove(new Vector3(0, _caseStartPosition.y, _caseStartPosition.z), 0.3f, false));
                _currentSequence.Join(Case.transform.DOScale(1, 0.3f));
                _currentSequence.AppendInterval(0.3f);
                _currentSequence.Append(Case.transform.DOLocalMove(_caseStartPosition, 0.5f, false));
                _currentSequence.AppendInterval(0.5f);
                _currentSequence.OnComplete(WonNext);
                _currentSequence.SetUpdate(true);
                _currentSequence.Play();
                break;
            case 2:
                // Step 2 finishes the chest and moves to Reward. It returns before the increment
                // because Reward resets _showStep to 0 for its own step chain.
                _lastCounter = true;
                Case.transform.localPosition = _caseStartPosition;
                Case.transform.localScale = Vector3.one;
                Reward();
                return;
            default:
                // Later calls repeat the hand-off only if _lastCounter is still false.
                if (_lastCounter == false) {
                    _lastCounter = true;
                    Case.transform.localPosition = _caseStartPosition;
                    Case.transform.localScale = Vector3.one;
                    Reward();
                    return;
                }
                break;
        }
        _showStep++;
    }

    /// <summary>
    /// Marks the result as a loss, fades in the message over 0.8 s, pauses 0.5 s and then opens the
    /// reward panel.
    /// </summary>
    private void Lose(string message) {
        _lose = true;
        LoseMessage.text = message;
        LoseWindow.alpha = 0;
        LoseWindow.gameObject.SetActive(true);
        if (_currentSequence != null) {
            _currentSequence.Kill(true);
        }
        _currentSequence = DOTween.Sequence();
        _currentSequence.Append(LoseWindow.DOFade(1, 0.8f));
        _currentSequence.AppendInterval(0.5f);
        _currentSequence.OnComplete(Reward);
        _currentSequence.SetUpdate(true);
        _currentSequence.Play();
        SoundManager.Play("defeat", false);
    }

    /// <summary>
    /// Completing the sequence with Kill(true) fires its OnComplete, so during the loss fade this
    /// jumps straight to Reward.
    /// </summary>
    public void LoseNext() {
        if (_currentSequence != null) {
            _currentSequence.Kill(true);
        }
    }

    /// <summary>
    /// Fills both reward columns from this match's stats and lays out the panels. It sets the top
    /// bar counters to their pre-reward balances, then shows the reward window and top bar and arms
    /// GetReward at step 0.
    /// </summary>
    private void Reward() {
        LoseTop.gameObject.SetActive(_lose);
        WonTop.gameObject.SetActive(!_lose);
        _rewards = new int[NoBonus.Length, 2];
        // Bonus is twice the stat, truncated; a MoneyGain of 12.6 gives plain 12 and bonus 25. If
        // the two ever match at a nonzero value, the bonus is raised by one.
        _rewards[0, 0] = (int)GameController.GameStatsCounter.GetStats(GameStatsCounter.StatType.MoneyGain);
        _rewards[0, 1] = (int)(GameController.GameStatsCounter.GetStats(GameStatsCounter.StatType.MoneyGain) * 2);
        if (_rewards[0, 1] == _rewards[0, 0] && _rewards[0, 0] != 0) {
            _rewards[0, 1]++;
        }
        _rewards[1, 0] = (int)GameController.GameStatsCounter.GetStats(GameStatsCounter.StatType.ExperienceGain);
        _rewards[1, 1] = (int)(GameController.GameStatsCounter.GetStats(GameStatsCounter.StatType.ExperienceGain) * 2);
        if (_rewards[1, 1] == _rewards[1, 0] && _rewards[1, 0] != 0) {
            _rewards[1, 1]++;
        }
        _rewards[2, 0] = (int)GameController.GameStatsCounter.GetStats(GameStatsCounter.StatType.PremiunMoneyGain);
        _rewards[2, 1] = (int)(GameController.GameStatsCounter.GetStats(GameStatsCounter.StatType.PremiunMoneyGain) * 2);
        // && binds tighter than ||, so on a win the premium bonus always gets +1; a win with
        // premium gain 0 shows plain 0 and bonus 1. On a loss it gets +1 only when it equals a
        // nonzero plain value.
        if (_lose == false || _rewards[2, 1] == _rewards[2, 0] && _rewards[2, 0] != 0) {
            _rewards[2, 1]++;
        }

        // Subtracting the plain amount from the stored balance sets the counter's start value, and
        // GetReward counts up from there by the chosen amount.
        _moneyCounterStartValue = (int)(PlayerInfo.Get(PlayerInfo.Param.Money) - _rewards[0, 0]);
        _premiumMoneyCounterStartValue = (int)(PlayerInfo.Get(PlayerInfo.Param.PremiumMoney)  - _rewards[2, 0]);
        
        // If every bonus amount is zero, only the left panel is shown, centered at x = 0.
        // Otherwise the two panels sit mirror-image around the center.
        if (_rewards[0, 1] == 0 && _rewards[1, 1] == 0 && _rewards[2, 1] == 0) {
            Vector3 position = _rewardLeftPosition;
            position.x = 0;
            LeftReward.localPosition = position;
            LeftReward.gameObject.SetActive(true);
            RightReward.gameObject.SetActive(false);
        } else {
            Vector3 position = _rewardLeftPosition;
            LeftReward.localPosition = position;
            position.x *= -1;
            RightReward.localPosition = position;
            LeftReward.gameObject.SetActive(true);
            RightReward.gameObject.SetActive(true);
        }
        // Both arrays are indexed by the reward row, so WithBonus must be at least as long as
        // NoBonus.
        for (int i = 0; i < _rewards.GetLength(0); i++) {
            NoBonus[i].text = _rewards[i, 0].ToString();
            WithBonus[i].text = _rewards[i, 1].ToString();
        }
        _showStep = 0;
        WonWindow.Hide();
        // Fades the loss panel even after a win; SetUpdate(true) is needed because time is frozen.
        LoseWindow.DOFade(0, 1).SetUpdate(true);
        _bonusReward = false;
        _waitVideoAd = false;
        RewardWindow.Show();
        TopBarSilverIndicator.text = _moneyCounterStartValue.ToString();
        TopBarGoldIndicator.text = _premiumMoneyCounterStartValue.ToString();
        TopBar.Show();
        _lastCounter = false;
    }
    
    /// <summary>
    /// Ignored while a rewarded video is on screen, so a tap behind the ad cannot collect the plain
    /// reward.
    /// </summary>
    public void RewardNoBonus() {
        if (DordevelLocator.getPlugin().IsRewardedVideoShowing) {
            return;
        }
        GetReward();
    }
    
    /// <summary>
    /// On the first press it either shows the rewarded video or, if none is loaded, a popup whose
    /// button continues without the bonus. Either way _waitVideoAd is then set, so a later press
    /// (for example after closing the ad without earning it) continues with the current
    /// _bonusReward.
    /// </summary>
    public void RewardWithBonus() {
        if (DordevelLocator.getPlugin().IsRewardedVideoShowing) {
            return;
        }
        if (_waitVideoAd) {
            GetReward();
            return;
        }
        if (DordevelLocator.getPlugin().IsRewardedVideoLoaded) {
            // The ad reward callback credits only the difference between the bonus and plain
            // columns; for plain money 12 and bonus 25 it adds 13. It then saves, marks the bonus
            // as chosen and continues the reward animation.
            DordevelLocator.getPlugin().ShowRewardedVideoAd(AdsRewardCrutch.CreateAdsRewardCrutch(() => {
                PlayerInfo.Add(PlayerInfo.Param.Money, _rewards[0, 1] - _rewards[0, 0]);
                PlayerStatsCounter.AddStat(PlayerStatsCounter.StatType.MoneyGain, _rewards[0, 1] - _rewards[0, 0]);
                PlayerInfo.Add(PlayerInfo.Param.Experience, _rewards[1, 1] - _rewards[1, 0]);
                PlayerInfo.Add(PlayerInfo.Param.PremiumMoney, _rewards[2, 1] - _rewards[2, 0]);
                PlayerStatsCounter.AddStat(PlayerStatsCounter.StatType.PremiumMoneyGain, _rewards[2, 1] - _rewards[2, 0]);
                StaticData.Save();
                _bonusReward = true;
                GetReward();
            }).SetAdsRewardShowed);
        } else {
            PopupWindow.Show(Localizator.s("video_ad"), Localizator.s("video_ad_not_ready"), 1, () => {
                PopupWindow.HideStatic();
                _bonusReward = false;
                GetReward();
            }, null);
        }
        _waitVideoAd = true;
    }

    /// <summary>
    /// Runs the reward screen in three steps chosen by _showStep. Each step's sequence calls
    /// GetReward again on completion, and the buttons can also call it. The increment at the end
    /// happens before any completion fires, so the callback always lands on the next step.
    /// </summary>
    private void GetReward() {
        if (_showStep == 0) {
            if (_currentSequence != null) {
                _currentSequence.Kill(true);
            }
            _currentSequence = DOTween.Sequence();
            float scaleX = 1;
            // The slide distance is in screen pixels; dividing by the canvas root's scale converts
            // it to local units. For example, 1080 px at canvas scale 0.5 gives 1080 × 1.2 × 2 =
            // 2592 units, which is enough to clear the screen.
            CanvasScaler canvasScaler = GetComponentInParent<CanvasScaler>();
            if (canvasScaler != null) {
                scaleX = 1 / canvasScaler.transform.localScale.x;
            }
            // Step 0 slides the panel not chosen off-screen, left for plain and right for bonus,
            // and moves the chosen one to x = 0 over 0.3 s.
            if (_bonusReward) {
                var newPosition = LeftReward.localPosition;
                newPosition.x -= Camera.main.pixelWidth * 1.2f * scaleX;
                _currentSequence.Append(LeftReward.DOLocalMove(newPosition, 0.3f, false));
                newPosition = RightReward.localPosition;
                newPosition.x = 0;
                _currentSequence.Join(RightReward.DOLocalMove(newPosition, 0.3f, false));
                _currentSequence.OnComplete(() => {
                    GetReward();
                });
            } else {
                var newPosition = RightReward.localPosition;
                newPosition.x += Camera.main.pixelWidth * 1.2f * scaleX;
                _currentSequence.Append(RightReward.DOLocalMove(newPosition, 0.3f, false));
                newPosition = LeftReward.localPosition;
                newPosition.x = 0;
                _currentSequence.Join(LeftReward.DOLocalMove(newPosition, 0.3f, false));
                _currentSequence.OnComplete(() => {
                    GetReward();
                });
            }
            _currentSequence.SetUpdate(true);
            _currentSequence.Play();
        } else if (_showStep == 1) {
            if (_currentSequence != null) {
                _currentSequence.Kill(true);
            }
            _currentSequence = DOTween.Sequence();
            // Step 1 uses the amounts from the chosen column.
            var silver = _bonusReward ? _rewards[0, 1] : _rewards[0, 0];
            var gold = _bonusReward ? _rewards[2, 1] : _rewards[2, 0];
            // A separate light sweep runs from the light's start position to its mirror image; it
            // is killed with completion at the end of this step, which puts the light back.
            Sequence bonusLightSequence = DOTween.Sequence();
            var lightTransform = _bonusReward ? WithBonusLight : NoBonusLight;
            lightTransform.localPosition = _bonusLightPosition;
            bonusLightSequence.AppendInterval(0.1f);
            bonusLightSequence.Append(lightTransform.DOLocalMove(_bonusLightPosition * -1, 0.7f, false));
            bonusLightSequence.SetUpdate(true);
            bonusLightSequence.OnComplete(() => {
                lightTransform.localPosition = _bonusLightPosition;
            });
            // Each "+amount" label starts transparent at zero scale, 1.2 times farther out than
            // its resting spot. It pops in over 0.1 s, grows to 1.3 and then flies to its
            // indicator while fading and shrinking.
            if (silver > 0) {
                TopBarSilverIncrement.text = "+" + silver.ToString();
                TopBarSilverIncrement.color = _topBarIncrementHideColor;
                TopBarSilverIncrement.transform.localPosition = _topBarIncrementPosition * 1.2f;
                TopBarSilverIncrement.transform.localScale = Vector3.zero;
                TopBarSilverIncrement.gameObject.SetActive(true);
                _currentSequence.Append(TopBarSilverIncrement.transform.DOLocalMove(_topBarIncrementPosition, 0.1f, false));
                _currentSequence.Join(TopBarSilverIncrement.DOColor(_topBarIncrementShowColor, 0.1f));
                _currentSequence.Join(TopBarSilverIncrement.transform.DOScale(1, 0.1f));
            }
            if (gold > 0) {
                TopBarGoldIncrement.text = "+" + gold.ToString();
                TopBarGoldIncrement.color = _topBarIncrementHideColor;
                TopBarGoldIncrement.transform.localScale = Vector3.zero;
                TopBarGoldIncrement.transform.localPosition = _topBarIncrementPosition * 1.2f;
                TopBarGoldIncrement.gameObject.SetActive(true);
                // Gold joins the silver steps when both are shown and appends when silver is
                // absent, so the two labels always animate together without leaving empty gaps.
                if (silver > 0) {
                    _currentSequence.Join(TopBarGoldIncrement.transform.DOLocalMove(_topBarIncrementPosition, 0.1f, false));
                } else {
                    _currentSequence.Append(TopBarGoldIncrement.transform.DOLocalMove(_topBarIncrementPosition, 0.1f, false));
                }
                _currentSequence.Join(TopBarGoldIncrement.DOColor(_topBarIncrementShowColor, 0.1f));
                _currentSequence.Join(TopBarGoldIncrement.transform.DOScale(1, 0.1f));
            }
            if (silver > 0) {
                _currentSequence.Append(TopBarSilverIncrement.transform.DOScale(1.3f, 0.5f));
            }
            if (gold > 0) {
                if (silver > 0) {
                    _currentSequence.Join(TopBarGoldIncrement.transform.DOScale(1.3f, 0.5f));
                } else {
                    _currentSequence.Append(TopBarGoldIncrement.transform.DOScale(1.3f, 0.5f));
                }
            }
            if (silver > 0) {
                _currentSequence.Append(TopBarSilverIncrement.transform.DOMove(TopBarSilverIndicator.transform.position, 0.3f, false));
                _currentSequence.Join(TopBarSilverIncrement.DOColor(_topBarIncrementHideColor, 0.3f));
                _currentSequence.Join(TopBarSilverIncrement.transform.DOScale(0, 0.3f));
            }
            if (gold > 0) {
                if (silver > 0) {
                    _currentSequence.Join(TopBarGoldIncrement.transform.DOMove(TopBarGoldIndicator.transform.position, 0.3f, false));
                } else {
                    _currentSequence.Append(TopBarGoldIncrement.transform.DOMove(TopBarGoldIndicator.transform.position, 0.3f, false));
                }
                _currentSequence.Join(TopBarGoldIncrement.DOColor(_topBarIncrementHideColor, 0.3f));
                _currentSequence.Join(TopBarGoldIncrement.transform.DOScale(0, 0.3f));
            }
            if (silver > 0 || gold > 0) {
                var max = Mathf.Max(silver, gold);
                // Counting lasts 0.5 s for amounts above 10 and 0.05 s per unit otherwise; silver
                // 4 and gold 0 count in 0.2 s. Both counters are joined to the final fly-in step.
                var time = max > 10 ? 0.5f : 0.5f * max / 10;
                _currentSequence.Join(DOTween.To(() => 0, x => { TopBarSilverIndicator.text = (_moneyCounterStartValue + x).ToString(); }, silver, time));
                _currentSequence.Join(DOTween.To(() => 0, x => { TopBarGoldIndicator.text = (_premiumMoneyCounterStartValue + x).ToString(); }, gold, time));
            }
            _currentSequence.AppendInterval(0.3f);
            // Replaces the counted text with the stored balances formatted with no decimals, so
            // the top bar shows the real totals including any credited ad bonus.
            _currentSequence.OnComplete(() => {
                TopBarSilverIndicator.text = PlayerInfo.Get(PlayerInfo.Param.Money).ToString("F0");
                TopBarGoldIndicator.text = PlayerInfo.Get(PlayerInfo.Param.PremiumMoney).ToString("F0");
                bonusLightSequence.Kill(true);
                GetReward();
            });
            _currentSequence.SetUpdate(true);
            _currentSequence.Play();
        } else if (_showStep >= 2 && _lastCounter == false) {
            _lastCounter = true;
            if (_currentSequence != null) {
                _currentSequence.Kill(true);
            }
            if (_lose) {
                RewardWindow.Hide();
                TopBar.Hide();
                RestartWindow.Show();
            } else {
                RewardWindow.OnHide = Hungar;
                TopBar.Hide();
                RewardWindow.Hide();
            }
        }
        _showStep++;
    }

    /// <summary>
    /// Restores the normal time scale, which the intro tween set to 0, before handing control to
    /// GameController.
    /// </summary>
    public void Hungar() {
        Time.timeScale = 1;
        GameController.instance.Hungar();
    }

    /// <summary>
    /// Deactivates this window, starts the level again and restores the time scale that the intro
    /// froze.
    /// </summary>
    public void Restart() {
        gameObject.SetActive(false);
        GameController.instance.StartLevel();
        Time.timeScale = 1;
    }
}

/*
 * Keeps per-match statistics (score, damage, kills, deaths) for every combatant in deathmatch and
 * team deathmatch, and shows them in one pop-up window in four modes: the final result, a respawn
 * offer, an info view during play, and a simulated lobby that fills in before the fight. Nearly
 * all state is static, so callers use the static API without holding a reference. Init must run
 * first to register the combatants; AddValue then updates the totals and redraws the grid. The
 * Show* methods pick a mode and animate the window in, while Hide, Solbetia and Restore close it.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class DeathmatchStatistics : MonoBehaviour
{
    public enum ShowTypeEnum
    {
        None,
        Result,
        Restore,
        Info,
        Connect
    }

    public enum StatParamType
    {
        Score,
        Damage,
        Kill,
        Death,
    }

    /// <summary>
    /// Holds one combatant's totals, with a zeroed entry for each StatParamType. It also serves as
    /// its own comparer, ordering entries by ascending Score.
    /// </summary>
    public class StatParams : IComparer<StatParams>
    {
        public MapActiveObject Target;
        public Dictionary<StatParamType, float> Stats;

        public StatParams(MapActiveObject target)
        {
            Target = target;
            Stats = new Dictionary<StatParamType, float>();
            // The loop casts each index to the enum, which relies on the enum values running 0..3
            // with no gaps.
            for (int i = 0; i < Enum.GetValues(typeof(StatParamType)).Length; i++)
            {
                Stats.Add((StatParamType)i, 0);
            }
        }

        public int Compare(StatParams x, StatParams y)
        {
            return x.Stats[StatParamType.Score].CompareTo(y.Stats[StatParamType.Score]);
        }
    }

    public ElementAnimator[] ShowHideMoves;
    public Text HeadText;
    public Color HeadTextDeadColor;
    public Color HeadTextNormalColor;
    
    public AnimatedButton NextButton;
    public AnimatedButton RestoreButton;
    public AnimatedButton CloseButton;
    public AnimatedButton FreeRestoreButton;
    public Text RestorePrice;

    public DeathmatchStatisticsElement[] Elements;
    public Text TimerText;
    public Transform PlayerBorder;
    public Color PlayerTeam;
    public Color EnemyTeam;

    public Transform KilledByImage;
    public Transform RewardImage;

    [SerializeField]
    private DeathmatchStatisticsTeamElement[] teamElements;

    /// <summary>
    /// Replaced in Init, which drops any earlier subscribers. It fires only for the player's own
    /// machine, with the new total.
    /// </summary>
    public static Event<StatParamType, float> OnParamChanged = null;

    private static DeathmatchStatistics instance;

    private bool _initialized;
    /// <summary>
    /// Maps each combatant to its totals. It is shared by the static API and is null until Init
    /// runs and again after OnDestroy.
    /// </summary>
    private static Dictionary<MapActiveObject, StatParams> _stats;
    private static bool _active;
    private static GameController _gameController;
    /// <summary>
    /// Set when Show builds the Result view and read by Solbetia when it opens the end-of-game
    /// window.
    /// </summary>
    private bool _won;
    private static ShowTypeEnum _showType;
    /// <summary>
    /// The player's last displayed place, counted from 0. A value of -1 means no place has been
    /// shown yet, so the first ranking announces nothing.
    /// </summary>
    private static int _playerPlace;

    /// <summary>
    /// A snapshot of the keys taken at Init. It fixes which rows RefreshGrid lists.
    /// </summary>
    private static MapActiveObject[] _statsKeys;

    private void Awake()
    {
        // The window starts inactive and appears only through Show.
        instance = this;
        gameObject.SetActive(false);
    }

    static void CheckInstance()
    {
        if (instance == null)
        {
            GenerateWindow();
        }
    }

    static void GenerateWindow()
    {
        // An instance already in the scene is reused; otherwise the window prefab is loaded from
        // Resources. Its Awake registers it and deactivates it.
        instance = FindObjectOfType<DeathmatchStatistics>();
        if (instance == null)
        {
            instance = Instantiate(Resources.Load("Prefab/Game/Windows/DeathmatchStatistics") as GameObject).GetComponent<DeathmatchStatistics>();
        }
    }

    private void OnDestroy()
    {
        // Resets the static state so a window created in a later scene starts uninitialized.
        instance = null;
        _initialized = false;
        _stats = null;
        _active = false;
        FightMedalsCounter.Clear();
        _showType = ShowTypeEnum.None;
    }

    public static void ShowResult()
    {
        CheckInstance();
        // Calling this again while the result is already showing does nothing, which avoids
        // restarting the slow-down tween.
        if (_active && _showType == ShowTypeEnum.Result)
        {
            return;
        }
        instance.InitShowHideElements();
        _showType = ShowTypeEnum.Result;

        if (PauseWindow.IsActive)
        {
            PauseWindow.Hide();
        }

        // Slows game time from 1 to 0 over 2 seconds. SetUpdate(true) runs the tween on unscaled
        // time; otherwise it would stall as timeScale approaches 0.
        DOVirtual.Float(1, 0, 2f, (val) => { Time.timeScale = val; }).SetUpdate(true).OnComplete(() =>
        {
            if (_active && instance.ShowHideMoves.Length > 0)
            {
                // If another view is open, the result is shown only after the first animator
                // finishes hiding, so the two transitions do not overlap.
                instance.ShowHideMoves[0].OnHide = () => { instance.Show(ShowTypeEnum.Result); };
                for (int i = 0; i < instance.ShowHideMoves.Length; i++)
                {
                    instance.ShowHideMoves[i].Hide(null);
                }
            }
            else
            {
                instance.Show(ShowTypeEnum.Result);
            }

            _active = true;
        });
    }

    public static void ShowRestore()
    {
        CheckInstance();
        // The respawn offer may replace only the Info view; it never replaces Result, Restore or
        // Connect.
        if (_active && _showType != ShowTypeEnum.Info)
        {
            return;
        }
        instance.InitShowHideElements();
        _showType = ShowTypeEnum.Restore;

        if (_active && instance.ShowHideMoves.Length > 0)
        {
            instance.ShowHideMoves[0].OnHide = () => { instance.Show(ShowTypeEnum.Restore); };
            for (int i = 0; i < instance.ShowHideMoves.Length; i++)
            {
                instance.ShowHideMoves[i].Hide(null);
            }
        }
        else
        {
            instance.Show(ShowTypeEnum.Restore);
        }

        _active = true;
    }

    public static void ShowInfo()
    {
        CheckInstance();
        // Info opens only when no other view is showing.
        if (_active)
        {
            return;
        }

        instance.InitShowHideElements();
        _active = true;
        _showType = ShowTypeEnum.Info;
        instance.Show(ShowTypeEnum.Info);
    }

    public static void ShowConnect()
    {
        CheckInstance();

        instance.InitShowHideElements();
        _active = true;
        _showType = ShowTypeEnum.Connect;
        instance.Show(ShowTypeEnum.Connect);
        // Freezes the game until ConnectingCoroutine sets timeScale back to 1.
        Time.timeScale = 0;
    }

    void Show(ShowTypeEnum showType)
    {
        if (!PolygonTutorial.isActive)
        {
            WorldController.FightUi.StatisticsButton.Hide();
        }

        switch (showType)
        {
            case ShowTypeEnum.Restore:
                // Respawn is free until the player has started at least 5 deathmatches and won at
                // least 2. After that it costs 1 premium currency, and the button is disabled when
                // the player cannot afford it.
                if (PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.DeathMatchStart) >= 5 && PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.DeathMatchWon) >= 2)
                {
                    FreeRestoreButton.gameObject.SetActive(false);
                    RestoreButton.gameObject.SetActive(true);
                    RestoreButton.interactable = PlayerInfo.Check(PlayerInfo.Param.PremiumMoney, 1);
                    TimerText.gameObject.SetActive(true);
                }
                else
                {
                    FreeRestoreButton.gameObject.SetActive(true); 
                    RestoreButton.gameObject.SetActive(false);
                    TimerText.gameObject.SetActive(false);
                }
                NextButton.gameObject.SetActive(false);
                CloseButton.gameObject.SetActive(false);
                instance.RestorePrice.text = 1.ToString();
                HeadText.color = HeadTextDeadColor;
                // Random.Range with integers excludes the upper bound, so this picks one of the
                // keys DeadMessage0 to DeadMessage8.
                HeadText.text = Localizator.s("DeadMessage" + UnityEngine.Random.Range(0, 9)).ToUpper();
                break;
            case ShowTypeEnum.Result:
                RestoreButton.gameObject.SetActive(false);
                FreeRestoreButton.gameObject.SetActive(false);
                NextButton.gameObject.SetActive(true);
                CloseButton.gameObject.SetActive(false);
                switch (MissionData.Missions[StaticData.CurrentMission].Type)
                {
                    case Mission.MissionType.Deathmatch:
                        MapActiveObject bestTarget = null;
                        float bestScore = 0;
                        // The winner is the first combatant found with the strictly highest score
                        // above 0. If every score is 0, bestTarget stays null and the player has
                        // not won.
                        foreach (var paramse in _stats)
                        {
                            if (paramse.Value.Stats[StatParamType.Score] > bestScore)
                            {
                                bestScore = paramse.Value.Stats[StatParamType.Score];
                                bestTarget = paramse.Key;
                            }
                        }
                        _won = bestTarget == WorldController.PlayerMachine;
                        break;

                    case Mission.MissionType.TeamDeathmatch:
                        float[] scores = new float[2];
                        foreach (var paramse in _stats)
                        {
                            if (paramse.Key.faction == DestroybleObject.Faction.Friend)
                            {
                                scores[0] += paramse.Value.Stats[StatParamType.Score];
                            }
                            else if (paramse.Key.faction == DestroybleObject.Faction.Enemy)
                            {
                                scores[1] += paramse.Value.Stats[StatParamType.Score];
                            }
                        }
                        // Friends win ties.
                        _won = scores[0] >= scores[1];
                        break;
                }

                HeadText.color = HeadTextNormalColor;
                HeadText.text = Localizator.s("GameOver").ToUpper();
                TimerText.gameObject.SetActive(false);
                WorldController.FightUi.Hide();
                WorldController.FightUi.TopPanel.TimerField.Hide();
                break;
            case ShowTypeEnum.Info:
                RestoreButton.gameObject.SetActive(false);
                FreeRestoreButton.gameObject.SetActive(false);
                NextButton.gameObject.SetActive(false);
                CloseButton.gameObject.SetActive(true);
                HeadText.color = HeadTextNormalColor;
                HeadText.text = Localizator.s("Statistics").ToUpper();
                TimerText.gameObject.SetActive(false);
                break;

            case ShowTypeEnum.Connect:
                RestoreButton.gameObject.SetActive(false);
                FreeRestoreButton.gameObject.SetActive(false);
                NextButton.gameObject.SetActive(false);
                CloseButton.gameObject.SetActive(false);
                HeadText.text = Localizator.s("Waiting_users").ToUpper();
                TimerText.gameObject.SetActive(false);
                break;
        }
        RefreshGrid();
        gameObject.SetActive(true);
        if (showType == ShowTypeEnum.Result && ShowHideMoves.Length > 0)
        {
            // The ad is shown now if the first animator is already active; otherwise it waits for
            // that animator's show callback.
            if (ShowHideMoves[0].isActiveAndEnabled) HungarController.ShowAd(); else ShowHideMoves[0].OnShow = HungarController.ShowAd;
        }
        for (int i = 0; i < ShowHideMoves.Length; i++)
        {
            ShowHideMoves[i].Show();
        }

        if (showType == ShowTypeEnum.Connect)
        {
            StartCoroutine(ConnectingCoroutine());
        }
    }

    public static void SetTimerText(float time)
    {
        if (instance == null)
        {
            return;
        }

        // Shows time + 1 rounded to whole units. For example, 4.3 displays "5" and 4.6 displays
        // "6".
        instance.TimerText.text = (time + 1).ToString("F0");
    }

    void InitShowHideElements()
    {
        // Animators are reset to hidden only when the window is closed. If it is already open,
        // they keep their state and the caller hides them first.
        if (!_active)
        {
            for (int i = 0; i < ShowHideMoves.Length; i++)
            {
                ShowHideMoves[i].Init(false);
                ShowHideMoves[i].InstantHide();
            }
        }
    }

    /// <summary>
    /// Redraws the rows in descending score order, adding the player border, the killed-by marker
    /// and the reward marker. Rows not used are hidden.
    /// </summary>
    void RefreshGrid()
    {
        List<StatParams> statsList = new List<StatParams>();
        Mission.MissionType missionType = MissionData.Missions[StaticData.CurrentMission].Type;

        for (int i = 0; i < _statsKeys.Length; i++)
        {
            statsList.Add(_stats[_statsKeys[i]]);
        }

        // The first entry serves as the comparer, so the list must not be empty; Init has to have
        // registered at least one combatant. List.Sort is not stable, so entries with equal scores
        // may swap places between refreshes. Sorting ascending and then reversing gives the
        // highest score first.
        statsList.Sort(statsList[0]);
        statsList.Reverse();

        int index = 0;
        KilledByImage.gameObject.SetActive(false);

        int siblingIndex = 0;

        switch (missionType)
        {
            case Mission.MissionType.Deathmatch:
                for (int i = 0; i < statsList.Count; i++)
                {
                    Elements[index].Show(i + 1, statsList[i], new Color());
                    Elements[index].transform.SetSiblingIndex(siblingIndex++);
                    if (statsList[i].Target == WorldController.PlayerMachine)
                    {
                        PlayerBorder.SetParent(Elements[index].transform);
                        PlayerBorder.localPosition = Vector3.zero;
                        // Announces the player's place when it changes. This is skipped on the
                        // first ranking, in the polygon tutorial, and until the tutorial passes
                        // step 11.
                        if (_playerPlace >= 0 && _playerPlace != i && !PolygonTutorial.isActive && HungarTutorial.GetStep() > 11)
                        {
                            // Picks a localized ordinal suffix. For example, i = 4 gives "5th" in
                            // English, and places 1 to 3 have their own forms.
                            string pos = (i + 1).ToString() + (Localizator.GetLanguage() == SystemLanguage.Russian ? "ом" : "th");
                            if (i == 0)
                            {
                                pos = Localizator.GetLanguage() == SystemLanguage.Russian ? "1ом" : "1st";
                            }
                            else if (i == 1)
                            {
                                pos = Localizator.GetLanguage() == SystemLanguage.Russian ? "2ом" : "2nd";
                            }
                            else if (i == 2)
                            {
                                pos = Localizator.GetLanguage() == SystemLanguage.Russian ? "3ем" : "3rd";
                            }
                            FightUI.FightMessages.Show(String.Format(Localizator.s("you_are"), pos));
                        }
                        _playerPlace = i;
                    }

                    // Marks the combatant who killed the player. The marker is shown in every view
                    // except the final result.
                    if (_showType != ShowTypeEnum.Result && FightMedalsCounter.KilledBy(WorldController.PlayerMachine) == statsList[i].Target)
                    {
                        KilledByImage.SetParent(Elements[index].transform);
                        KilledByImage.localPosition = Vector3.zero;
                        KilledByImage.gameObject.SetActive(true);
                    }
                    index++;
                }

                if (_showType == ShowTypeEnum.Result)
                {
                    // In the final result the reward marker goes on the top row, which is the
                    // highest score.
                    RewardImage.SetParent(Elements[0].transform);
                    RewardImage.localPosition = Vector3.zero;
                    RewardImage.gameObject.SetActive(true);
                }
                else
                {
                    RewardImage.gameObject.SetActive(false);
                }
                break;

            case Mission.MissionType.TeamDeathmatch:
                float[] scores = new float[2];
                for (int i = 0; i < statsList.Count; i++)
                {
                    if (statsList[i].Target.faction == DestroybleObject.Faction.Friend)
                    {
                        scores[0] += statsList[i].Stats[StatParamType.Score];
                    }
                    else if (statsList[i].Target.faction == DestroybleObject.Faction.Enemy)
                    {
                        scores[1] += statsList[i].Stats[StatParamType.Score];
                    }
                }
                // The leading team is listed first, and friends count as leading on a tie. For
                // example, with friends at 40 and enemies at 55, the enemy header and rows come
                // first, followed by the friend header and rows.
                int team = scores[1] > scores[0] ? 1 : 0;
                DestroybleObject.Faction faction = scores[1] > scores[0] ? DestroybleObject.Faction.Enemy : DestroybleObject.Faction.Friend;
                teamElements[0].Show(scores[team].ToString("F0"), team == 0 ? PlayerTeam : EnemyTeam);

                for (int i = 0; i < 2; i++)
                {
                    // Each pass draws one team's header and then that team's members, which are
                    // already in descending score order. It then switches the team and faction for
                    // the second pass.
                    teamElements[i].Show(scores[team].ToString("F0"), team == 0 ? PlayerTeam : EnemyTeam);
                    teamElements[i].transform.SetSiblingIndex(siblingIndex++);
                    for (int j = 0; j < statsList.Count; j++)
                    {
                        if (statsList[j].Target.faction != faction)
                        {
                            continue;
                        }
                        // The place uses the running row index, so numbering continues across both
                        // teams. For example, if the first team has 3 rows, the second team starts
                        // at 4. Combatants that are neither Friend nor Enemy are never listed.
                        Elements[index].Show(index + 1, statsList[j], team == 0 ? PlayerTeam : EnemyTeam);
                        Elements[index].transform.SetSiblingIndex(siblingIndex++);
                        if (statsList[j].Target == WorldController.PlayerMachine)
                        {
                            PlayerBorder.SetParent(Elements[index].transform);
                            PlayerBorder.localPosition = Vector3.zero;
                        }

                        if (_showType != ShowTypeEnum.Result && FightMedalsCounter.KilledBy(WorldController.PlayerMachine) == statsList[j].Target)
                        {
                            KilledByImage.SetParent(Elements[index].transform);
                            KilledByImage.localPosition = Vector3.zero;
                            KilledByImage.gameObject.SetActive(true);
                        }

                        index++;
                    }
                    team = (team + 1) % 2;
                    faction = faction == DestroybleObject.Faction.Friend ? DestroybleObject.Faction.Enemy : DestroybleObject.Faction.Friend;
                }

                if (_showType == ShowTypeEnum.Result)
                {
                    // In the final result the reward marker goes on the header of the leading
                    // team.
                    RewardImage.SetParent(teamElements[0].transform);
                    RewardImage.localPosition = Vector3.zero;
                    RewardImage.gameObject.SetActive(true);
                }
                else
                {
                    RewardImage.gameObject.SetActive(false);
                }
                break;
        }

        while (index < Elements.Length)
        {
            Elements[index++].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Simulates players joining one by one, then counts down 3, 2, 1 and starts the battle. It
    /// waits in real time because ShowConnect set timeScale to 0.
    /// </summary>
    IEnumerator ConnectingCoroutine()
    {
        for (int i = 0; i < teamElements.Length; i++)
        {
            teamElements[i].gameObject.SetActive(false);
        }
        int activeRows = 1;
        // Integer Random.Range excludes its upper bound. For example, with 6 combatants it returns
        // 0 or 1, so 1 or 2 rows start filled; with fewer than 3 combatants it returns 0.
        activeRows += UnityEngine.Random.Range(0, (_stats.Count / 3));
        while (activeRows < _stats.Count)
        {
            RefreshConnectingGrid(activeRows);
            // Reveals one more row after each delay: a random 0.2 to 1.5 seconds when online, or
            // 0.5 seconds otherwise.
            yield return new WaitForSecondsRealtime(DataBasePing.IsOnline ? UnityEngine.Random.Range(0.2f, 1.5f) : 0.5f);
            activeRows++;
        }
        RefreshConnectingGrid(activeRows);
        yield return new WaitForSecondsRealtime(0.3f);
        int startDelay = 3;
        while (startDelay > 0) // Start delay
        {
            TimerText.text = startDelay.ToString();
            TimerText.gameObject.SetActive(true);
            startDelay--;
            yield return new WaitForSecondsRealtime(1f);
        }
        
        HideStatic();
        WorldController.FightUi.TopPanel.ShowBattleStart();
        Time.timeScale = 1;
    }

    /// <summary>
    /// Fills the first activeCount rows with the real names and zeroed totals in dictionary order.
    /// The remaining combatant slots show as waiting, and any spare rows are hidden.
    /// </summary>
    private void RefreshConnectingGrid(int activeCount)
    {
        int index = 0;
        MapActiveObject[] _statsKeys = _stats.Keys.ToArray();
        for (int i = 0; i < activeCount; i++)
        {
            Elements[index].Show(i + 1, new StatParams(_statsKeys[i]), new Color());
            if (_statsKeys[i] == WorldController.PlayerMachine)
            {
                PlayerBorder.SetParent(Elements[index].transform);
                PlayerBorder.localPosition = Vector3.zero;
            }

            index++;
        }
        while (index < _stats.Count)
        {
            // The index is incremented before the argument is read, so the row at slot 3 shows
            // place 4.
            Elements[index++].ShowWaiting(index);
        }

        RewardImage.gameObject.SetActive(false);
        while (index < Elements.Length)
        {
            Elements[index++].gameObject.SetActive(false);
        }
    }

    public static void Init(MapActiveObject[] targets, GameController gameController)
    {
        CheckInstance();
        // Repeated calls are ignored until OnDestroy clears the initialized flag. Duplicate
        // targets are registered once.
        if (instance == null || instance._initialized)
        {
            return;
        }
        _stats = new Dictionary<MapActiveObject, StatParams>();
        for (int i = 0; i < targets.Length; i++)
        {
            if (_stats.ContainsKey(targets[i]))
            {
                continue;
            }
            _stats.Add(targets[i], new StatParams(targets[i]));
        }

        _statsKeys = _stats.Keys.ToArray();
        _gameController = gameController;

        FightMedalsCounter.Init(targets);
        _showType = ShowTypeEnum.None;
        OnParamChanged = new Event<StatParamType, float>();
        _playerPlace = -1;
        instance._initialized = true;
    }

    /// <summary>
    /// Closes the window and opens the end-of-game window with the stored win flag. If the first
    /// animator is active, that happens after its hide animation; otherwise it happens immediately.
    /// Only active animators are told to hide.
    /// </summary>
    public void Solbetia()
    {
        if (!_active)
        {
            return;
        }
        _active = false;

        if (ShowHideMoves.Length > 0)
        {
            if (ShowHideMoves[0].isActiveAndEnabled) ShowHideMoves[0].OnHide = () => { GameWonWindow.ShowStatic(_won, _gameController); };
            else GameWonWindow.ShowStatic(_won, _gameController);

            for (int i = 0; i < ShowHideMoves.Length; i++)
            {
                if (ShowHideMoves[i].isActiveAndEnabled)
                {
                    ShowHideMoves[i].Hide(null);
                }
            }
        }
        else
        {
            GameWonWindow.ShowStatic(_won, _gameController);
        }

        WorldController.FightUi.Hide();
    }

    public void Restore()
    {
        // The free-respawn condition matches the one Show uses. In the paid branch, 1 premium
        // currency is spent and logged to Amplitude. If the player cannot pay, nothing happens.
        if (PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.DeathMatchStart) < 5 || PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.DeathMatchWon) < 2)
        {
            _gameController.DuelResp.Resp(WorldController.PlayerMachine, 0, null);
            Hide();
        }
        else if (PlayerInfo.Check(PlayerInfo.Param.PremiumMoney, 1))
        {
            PlayerInfo.Add(PlayerInfo.Param.PremiumMoney, -1);
            _gameController.DuelResp.Resp(WorldController.PlayerMachine, 0, null);
            Hide();
            Amplitude.Instance.logEvent("spend_crystals", new Dictionary<string, object>() { { "type", "respawn" }, { "value", 1 }, { "remain", PlayerInfo.Get(PlayerInfo.Param.PremiumMoney) } });
        }
    }

    public static void HideStatic()
    {
        if (instance == null)
        {
            return;
        }

        instance.Hide();
    }

    public void Hide()
    {
        if (!_active)
        {
            return;
        }
        _active = false;

        if (!PolygonTutorial.isActive)
        {
            // The statistics button returns after every view except Result.
            if (_showType == ShowTypeEnum.Info ||
                _showType == ShowTypeEnum.Restore ||
                _showType == ShowTypeEnum.Connect)
            {
                WorldController.FightUi.StatisticsButton.Show();
            }
        }

        _showType = ShowTypeEnum.None;

        if (ShowHideMoves.Length > 0)
        {
            // The object is deactivated only after the first animator finishes hiding, so the hide
            // animation can play to the end.
            ShowHideMoves[0].OnHide = () => { gameObject.SetActive(false); };
            for (int i = 0; i < ShowHideMoves.Length; i++)
            {
                ShowHideMoves[i].Hide(null);
            }
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Adds value to one total. Damage also adds the same amount to Score through a recursive call
    /// and then returns, so only that Score call fires the event and redraws the grid. For example,
    /// 25 damage by the player raises Damage, Score and Experience by 25 each and fires one Score
    /// event. A target not registered in Init makes the dictionary lookup throw. The grid is
    /// redrawn even when the window is hidden.
    /// </summary>
    public static void AddValue(MapActiveObject target, StatParamType paramType, float value)
    {
        if (instance == null || !instance._initialized)
        {
            return;
        }
        _stats[target].Stats[paramType] += value;

        switch (paramType)
        {
            case StatParamType.Damage:
                AddValue(target, StatParamType.Score, value * 1);
                return;
            case StatParamType.Score:
                if (target == WorldController.PlayerMachine)
                {
                    PlayerInfo.Add(PlayerInfo.Param.Experience, value);
                }
                break;
        }

        if (target == WorldController.PlayerMachine && OnParamChanged != null)
        {
            OnParamChanged.Invoke(paramType, _stats[target].Stats[paramType]);
        }

        if (instance != null)
        {
            instance.RefreshGrid();
        }
    }

    public static float GetValue(MapActiveObject target, StatParamType paramType)
    {
        if (instance == null || !instance._initialized)
        {
            return 0;
        }

        return _stats[target].Stats[paramType];
    }

    /// <summary>
    /// Returns the player's score minus the highest score in WorldController.PlayerTargets, floored
    /// at 0. For example, 120 against a best of 90 gives 30, and a negative result means the player
    /// is behind.
    /// </summary>
    public static float GetScoreToSecond()
    {
        if (instance == null || !instance._initialized || WorldController.PlayerMachine == null)
        {
            return 0;
        }
        float maxScore = 0;
        for (int i = 0; i < WorldController.PlayerTargets.Count; i++)
        {
            float score = GetValue(WorldController.PlayerTargets[i], StatParamType.Score);
            if (score > maxScore)
            {
                maxScore = score;
            }
        }
        return GetValue(WorldController.PlayerMachine, StatParamType.Score) - maxScore;
    }
}

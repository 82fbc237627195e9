/*
 * Displays a tabbed leaderboard screen: a weekly league, a world or regional top list, clan
 * rankings and a coming-soon tab. It fills a pooled set of row objects from data fetched through
 * DataBaseManager and ClanWindow. Show(type) hides every row, logs an analytics event, then draws
 * the chosen tab; when cached data is missing it shows a connecting message and fires a request.
 * Request callbacks fill the static caches and raise the static needRefresh flag, and Update
 * redraws the current tab on a later frame. Caches and flags are static, so they outlive an
 * instance and can be filled before the window opens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardWindow : Dordevel.UI.AbstractScreen
{
    /// <summary>
    /// Values double as indices into Tabs in RefreshTabs, so the inspector order of Tabs must
    /// follow this order.
    /// </summary>
    public enum LeaderboardShowType
    {
        WeekLeague,
        ShortLeague,
        Leaderboard,
        Clans
    }

    public AnimatedButton[] Tabs;
    public Text Message;
    public GameObject ConnectingDots;
    public GameObject TopLeaderboard;

    public LeaderboardLeagueTop LeaderboardLeagueTop;
    public List<LeaderboardPlayer> PlayersRows;
    public List<LeaderboardReward> RewardsRows;
    public List<ClanRow> ClansRows;

    public AnimatedButton LeaderboardWorldTab;
    public AnimatedButton LeaderboardLocalTab;
    public Text WeekLeagueButtonText;
    public Image WeekLeagueIcon;

    public Color DefaultFieldColor;
    public Color PlayerFieldColor;
    public Transform PlayerBorder;

    /// <summary>
    /// Raised after each week league response whose columns and data are non-null; the argument is
    /// the player's place from GetWeekLeaguePlace, or -1 when the player is absent.
    /// </summary>
    public static Event<int> OnLeagueGet = new Event<int>();

    /// <summary>
    /// Set by request callbacks and by Reset; Update consumes it to redraw, and every tab that gets
    /// as far as drawing content clears it.
    /// </summary>
    static bool needRefresh = false;
    /// <summary>
    /// Becomes true once any week league response arrives, even a null or empty one, which lets
    /// ShowWeekLeague tell an error apart from a request still pending.
    /// </summary>
    static bool leagueReceived = false;
    static List<DataBaseManager.PlayerSnapshotWithPlace> worldTop = new List<DataBaseManager.PlayerSnapshotWithPlace>();
    static List<DataBaseManager.PlayerSnapshotWithPlace> localTop = new List<DataBaseManager.PlayerSnapshotWithPlace>();
    /// <summary>
    /// Region the cached localTop was fetched for; when it differs from the player's current
    /// region, ShowLeaderboard treats the cache as stale.
    /// </summary>
    static string localTopRegion = string.Empty;
    static List<DataBaseManager.PlayerSnapshotWithPlaceAndDelta> weekLeague = new List<DataBaseManager.PlayerSnapshotWithPlaceAndDelta>();

    /// <summary>
    /// Updated only when week league rows are drawn, while SendAmplitude runs before drawing, so
    /// the logged place is the one from the previous display.
    /// </summary>
    static int playerPlaceInLeague = -1;
    LeaderboardShowType currentType = LeaderboardShowType.WeekLeague;
    bool leaderboardLocal = false;

    /// <summary>
    /// Reset queues a redraw, so needRefresh is cleared right after it to keep Update from
    /// redrawing before the window is first shown.
    /// </summary>
    public override void Init()
    {
        base.Init();
        for (int i = 0; i < Tabs.Length; i++)
            Tabs[i].Init();
        Reset();
        needRefresh = false;
        leagueReceived = false;
    }

    /// <summary>
    /// Drops every cached list and queues a redraw, so the next Update on an open window finds
    /// empty data and refetches.
    /// </summary>
    public static void Reset()
    {
        worldTop.Clear();
        localTop.Clear();
        localTopRegion = string.Empty;
        weekLeague.Clear();
        needRefresh = true;
    }

    /// <summary>
    /// Label and icon come from the player's current league; only the tab whose index equals
    /// currentType is pressed.
    /// </summary>
    void RefreshTabs()
    {
        WeekLeagueButtonText.text = Localizator.s(LeagueList.GetLeague(StaticData.PlayerParams.League).Name + "_short").ToUpper();
        WeekLeagueIcon.sprite = LeagueList.GetLeague(StaticData.PlayerParams.League).Icon;

        for (int i = 0; i < Tabs.Length; i++)
        {
            if (i != (int)currentType)
                Tabs[i].SetRelease();
            else
                Tabs[i].SetPress();
        }
    }

    /// <summary>
    /// Draws the remembered tab before the base screen shows.
    /// </summary>
    public override void Show(object[] args = null)
    {
        Show(currentType);
        base.Show(args);
    }

    /// <summary>
    /// The cast has no range check, so the number must be a defined LeaderboardShowType value.
    /// </summary>
    public void Show(int type)
    {
        Show((LeaderboardShowType)type);
    }

    /// <summary>
    /// Rows of the previous tab are hidden before the new tab draws, and the analytics event
    /// already carries the new type.
    /// </summary>
    public void Show(LeaderboardShowType type)
    {
        currentType = type;
        RefreshTabs();
        HideRows();
        SendAmplitude();
        switch (type)
        {
            case LeaderboardShowType.WeekLeague:
                ShowWeekLeague();
                break;
            case LeaderboardShowType.ShortLeague:
                ShowShortLeague();
                break;
            case LeaderboardShowType.Leaderboard:
                ShowLeaderboard();
                break;
            case LeaderboardShowType.Clans:
                ShowClans();
                break;
        }
    }

    public void HideRows()
    {
        TopLeaderboard.SetActive(false);
        LeaderboardLeagueTop.gameObject.SetActive(false);
        Message.gameObject.SetActive(false);
        PlayerBorder.gameObject.SetActive(false);
        for (int i = 0; i < PlayersRows.Count; i++)
        {
            PlayersRows[i].gameObject.SetActive(false);
        }
        for (int i = 0; i < RewardsRows.Count; i++)
        {
            RewardsRows[i].gameObject.SetActive(false);
        }
        for (int i = 0; i < ClansRows.Count; i++)
        {
            ClansRows[i].gameObject.SetActive(false);
        }
    }

    void ShowWeekLeague()
    {
        // The countdown header is shown even when the player is not signed in.
        DateTime weekEndTime = NextWeekLeagueReset();
        LeaderboardLeagueTop.Show(weekEndTime, "weekLeague_descr");

        if (string.IsNullOrEmpty(GameCenterManager.PlayerID))
        {
            Message.text = Localizator.s("notAutorized").ToUpper();
            Message.gameObject.SetActive(true);
            ConnectingDots.SetActive(false);
            return;
        }

        // While the list is empty, every show sends a new request; after an empty response the
        // error text replaces the connecting text, but the request is still repeated.
        if (weekLeague == null || weekLeague.Count == 0)
        {
            if (leagueReceived)
            {
                Message.text = Localizator.s("get_league_error").ToUpper();
                ConnectingDots.SetActive(false);
            }
            else
            {
                Message.text = Localizator.s("connecting").ToUpper();
                ConnectingDots.SetActive(true);
            }
            Message.gameObject.SetActive(true);
            RequestWeekLeague();
            return;
        }

        needRefresh = false;
        ConnectingDots.gameObject.SetActive(false);

        bool playerIsInTheLeague = false;

        for (int i = 0; i < weekLeague.Count; i++)
            if (weekLeague[i].ID == GameCenterManager.PlayerID)
            {
                playerIsInTheLeague = true;
                break;
            }
        
        // A player missing from the returned list gets a message and no rows, and
        // playerPlaceInLeague keeps its old value.
        if (!playerIsInTheLeague)
        {
            Message.text = Localizator.s("not_in_weekleague");
            Message.gameObject.SetActive(true);
            return;
        }
        Message.gameObject.SetActive(false);

        // Reward banners and player rows share one parent and are ordered by consecutive sibling
        // indices starting at 0.
        int siblingIndex = 0;

        ShowLeagueReward(0, siblingIndex++);
        // With 20 players the layout is reward 0, rows 0–4, reward 1, rows 5–14, reward 2, rows
        // 15–19. With 8 players firstPlaceUp clamps to 5, so reward 1 is skipped and reward 2 sits
        // before row 5. With 5 or fewer players only reward 0 appears.
        int firstPlaceUp = weekLeague.Count - 5;
        if (firstPlaceUp < 5)
            firstPlaceUp = 5;

        for (int i = 0; i < weekLeague.Count; i++)
        {
            if (i == 5 && firstPlaceUp > 5)
                ShowLeagueReward(1, siblingIndex++);
            if (i == firstPlaceUp)
                ShowLeagueReward(2, siblingIndex++);

            // Rows are pooled by list position; rows beyond the list stay hidden from HideRows.
            LeaderboardPlayer row = GetLeaderboardPlayerField(i);
            if (weekLeague[i].ID == GameCenterManager.PlayerID)
            {
                row.Show(weekLeague[i].Place, weekLeague[i].DeltaExp, weekLeague[i], PlayerFieldColor, PlayerBorder);
                playerPlaceInLeague = weekLeague[i].Place;
            }
            else
                row.Show(weekLeague[i].Place, weekLeague[i].DeltaExp, weekLeague[i], DefaultFieldColor, null);

            row.transform.SetSiblingIndex(siblingIndex++);

        }
    }

    /// <summary>
    /// Static so LeagueButton can poll it without the window being open.
    /// </summary>
    public static void RequestWeekLeague()
    {
        DataBaseManager.GetWeekLeague((columns, data) =>
        {
            leagueReceived = true;
            // A null response returns before the cache is cleared and before OnLeagueGet fires, so
            // the previous data is kept.
            if (columns == null || data == null)
                return;

            weekLeague.Clear();
            if (data.Count > 0)
            {
                for (int i = 0; i < data.Count; i++)
                {
                    // Data rows shorter than the column header are skipped.
                    if (data[i].Length < columns.Length)
                        continue;

                    weekLeague.Add(new DataBaseManager.PlayerSnapshotWithPlaceAndDelta(columns, data[i]));
                }

                // Sorting by Place assigns a new list, so a reference returned earlier by
                // GetWeekLeague is no longer the cached list.
                weekLeague = weekLeague.OrderBy(x => x.Place).ToList();
            }

            OnLeagueGet.Invoke(GetWeekLeaguePlace());

            if (weekLeague != null && weekLeague.Count > 0)
                needRefresh = true;
        });
    }

    public static List<DataBaseManager.PlayerSnapshotWithPlaceAndDelta> GetWeekLeague()
    {
        return weekLeague;
    }

    /// <summary>
    /// Returns the player's Place field, not the list index, or -1 when the player is absent or the
    /// list is empty.
    /// </summary>
    public static int GetWeekLeaguePlace()
    {
        if (weekLeague == null)
            return -1;
        
        int place = -1;
        for (int i = 0; i < weekLeague.Count; i++)
        {
            if (weekLeague[i].ID == GameCenterManager.PlayerID)
            {
                place = weekLeague[i].Place;
                break;
            }
        }

        return place;
    }

    /// <summary>
    /// Shows only a coming-soon message and fetches nothing.
    /// </summary>
    void ShowShortLeague()
    {
        Message.text = Localizator.s("commingsoon").ToUpper();
        Message.gameObject.SetActive(true);
        ConnectingDots.SetActive(false);

        needRefresh = false;
    }

    /// <summary>
    /// Sends the player's info, then refetches data for the current tab; the short league tab has
    /// no request. Results arrive through needRefresh.
    /// </summary>
    public void TryRefreshRequest()
    {
        WaitPopup.Show(3f);
        DataBaseManager.SendPlayerInfo();

        switch (currentType)
        {
            case LeaderboardShowType.Clans:
                RequestClans();
                break;
            case LeaderboardShowType.Leaderboard:
                RequestLeaderboard();
                break;
            case LeaderboardShowType.WeekLeague:
                RequestWeekLeague();
                break;
        }
    }

    void ShowLeaderboard()
    {
        RefreshLeaderboardTabs();
        TopLeaderboard.SetActive(true);

        if (string.IsNullOrEmpty(GameCenterManager.PlayerID))
        {
            Message.text = Localizator.s("notAutorized").ToUpper();
            Message.gameObject.SetActive(true);
            ConnectingDots.SetActive(false);
            return;
        }

        // Local data is stale when empty or fetched for another region; world data is stale only
        // when empty.
        if ((leaderboardLocal && (localTop.Count == 0 || localTopRegion != StaticData.PlayerParams.Region)) || 
            (!leaderboardLocal && worldTop.Count == 0))
        {

            Message.text = Localizator.s("connecting").ToUpper();
            Message.gameObject.SetActive(true);
            ConnectingDots.SetActive(true);
            RequestLeaderboard();
            return;
        }

        needRefresh = false;
        ConnectingDots.SetActive(false);

        // Unlike the week league, rows are not given sibling indices and keep their pool order.
        List<DataBaseManager.PlayerSnapshotWithPlace> list = leaderboardLocal ? localTop : worldTop;
        for (int i = 0; i < list.Count; i++)
        {
            LeaderboardPlayer row = GetLeaderboardPlayerField(i);
            if (list[i].ID == GameCenterManager.PlayerID)
            {
                row.Show(list[i].Place, list[i].Experience, list[i], PlayerFieldColor, PlayerBorder);
            }
            else
            {
                row.Show(list[i].Place, list[i].Experience, list[i], DefaultFieldColor, null);
            }
        }
    }

    void RequestLeaderboard()
    {
        if (leaderboardLocal)
        {
            // The region is captured at request time and stored with the result, so a region
            // change while the request is pending still fails the staleness check.
            string region = StaticData.PlayerParams.Region;
            DataBaseManager.GetTopLocal((columns, data) =>
            {
                if (columns == null || data == null)
                    return;

                localTop.Clear();
                if (data.Count > 0)
                {
                    for (int i = 0; i < data.Count; i++)
                    {
                        if (data[i].Length < columns.Length)
                            continue;

                        localTop.Add(new DataBaseManager.PlayerSnapshotWithPlace(columns, data[i]));
                    }

                    localTop = localTop.OrderBy(x => x.Place).ToList();
                }
                localTopRegion = region;

                if (localTop.Count > 0)
                    needRefresh = true;
            });
        }
        else
        {
            DataBaseManager.GetTop((columns, data) =>
            {
                if (columns == null || data == null)
                    return;

                worldTop.Clear();

                for (int i = 0; i < data.Count; i++)
                {
                    if (data[i].Length < columns.Length)
                        continue;

                    worldTop.Add(new DataBaseManager.PlayerSnapshotWithPlace(columns, data[i]));
                }

                worldTop = worldTop.OrderBy(x => x.Place).ToList();

                if (worldTop.Count > 0)
                    needRefresh = true;
            });
        }
    }

    /// <summary>
    /// Returns the pooled row for index, cloning the first row under the same parent when the pool
    /// is too short; PlayersRows must hold at least one row. If PlayerBorder sits inside the
    /// template row, it is moved out before cloning so the copy does not include it, then put back.
    /// </summary>
    LeaderboardPlayer GetLeaderboardPlayerField(int index)
    {
        if (PlayersRows.Count <= index)
        {
            Transform parent = PlayerBorder.parent;
            if (parent == PlayersRows[0].transform)
                PlayerBorder.SetParent(PlayersRows[0].transform.parent);

            LeaderboardPlayer field = Instantiate(PlayersRows[0], PlayersRows[0].transform.parent);
            PlayersRows.Add(field);
            PlayerBorder.SetParent(parent);
            return field;
        }
        else
        {
            return PlayersRows[index];
        }
    }

    /// <summary>
    /// Same pooling and border handling as GetLeaderboardPlayerField, for reward banners.
    /// </summary>
    LeaderboardReward GetLeaderboardRewardField(int index)
    {
        if (RewardsRows.Count <= index)
        {
            Transform parent = PlayerBorder.parent;
            if (parent == RewardsRows[0].transform)
                PlayerBorder.SetParent(RewardsRows[0].transform.parent);

            LeaderboardReward field = Instantiate(RewardsRows[0], RewardsRows[0].transform.parent);
            RewardsRows.Add(field);
            PlayerBorder.SetParent(parent);
            return field;
        }
        else
        {
            return RewardsRows[index];
        }
    }

    /// <summary>
    /// Same pooling and border handling as GetLeaderboardPlayerField, for clan rows.
    /// </summary>
    ClanRow GetClansField(int index)
    {
        if (ClansRows.Count <= index)
        {
            Transform parent = PlayerBorder.parent;
            if (parent == ClansRows[0].transform)
                PlayerBorder.SetParent(ClansRows[0].transform.parent);

            ClanRow field = Instantiate(ClansRows[0], ClansRows[0].transform.parent);
            ClansRows.Add(field);
            PlayerBorder.SetParent(parent);
            return field;
        }
        else
        {
            return ClansRows[index];
        }
    }

    void ShowClans()
    {
        if (string.IsNullOrEmpty(GameCenterManager.PlayerID))
        {
            Message.text = Localizator.s("notAutorized").ToUpper();
            Message.gameObject.SetActive(true);
            ConnectingDots.SetActive(false);
            return;
        }

        if (ClanWindow.ClansList == null || ClanWindow.ClansList.Count == 0)
        {
            Message.text = Localizator.s("connecting").ToUpper();
            Message.gameObject.SetActive(true);
            ConnectingDots.SetActive(true);
            RequestClans();
            return;
        }

        needRefresh = false;
        ConnectingDots.SetActive(false);

        for (int i = 0; i < ClanWindow.ClansList.Count; i++)
        {
            ClanRow row = GetClansField(i);
            // The row whose Id matches the player's clan gets the highlight colour and the border.
            if (ClanWindow.ClansList[i].Id == StaticData.PlayerParams.Clan)
            {
                row.Show(ClanWindow.ClansList[i].Place, ClanWindow.ClansList[i].Score, ClanWindow.ClansList[i], PlayerFieldColor, PlayerBorder);
            }
            else
            {
                row.Show(ClanWindow.ClansList[i].Place, ClanWindow.ClansList[i].Score, ClanWindow.ClansList[i], DefaultFieldColor, null);
            }
        }
    }

    void RequestClans()
    {
        ClanWindow.GetMyClan();
        // Only a non-empty clan list queues a redraw; an empty one leaves the connecting message
        // up.
        ClanWindow.GetClans(10, () => { if (ClanWindow.ClansList.Count > 0) needRefresh = true; });
    }

    /// <summary>
    /// Index 0 shows the league above (-1 in the top league), index 2 the league below (-1 in
    /// league 0), and index 1 none. The reward tier read is 2 - index, so the top banner uses tier
    /// 2 and the bottom banner tier 0.
    /// </summary>
    void ShowLeagueReward(int index, int siblingIndex)
    {
        int nextLeauge = -1;
        if (index == 0)
        {
            if (StaticData.PlayerParams.League + 1 < LeagueList.GetLeagueCount())
                nextLeauge = StaticData.PlayerParams.League + 1;
        }
        if (index == 2)
        {
            if (StaticData.PlayerParams.League > 0)
                nextLeauge = StaticData.PlayerParams.League - 1;
        }

        int coins = 0;
        int gold = 0;
        Price[] prices = LeagueList.GetRewards(StaticData.PlayerParams.League, 2 - index);
        // Only Money and PremiumMoney prices are summed, each truncated to int; other price types
        // are ignored.
        for (int i = 0; i < prices.Length; i++)
        {
            if (prices[i].Type == PlayerInfo.Param.Money)
                coins += (int)prices[i].Value;
            else if (prices[i].Type == PlayerInfo.Param.PremiumMoney)
                gold += (int)prices[i].Value;
        }

        LeaderboardReward row = GetLeaderboardRewardField(index);
        row.Show(nextLeauge, coins, gold);
        row.transform.SetSiblingIndex(siblingIndex);
    }

    void RefreshLeaderboardTabs()
    {
        LeaderboardWorldTab.Init();
        LeaderboardLocalTab.Init();

        if (leaderboardLocal)
        {
            LeaderboardWorldTab.SetRelease();
            LeaderboardLocalTab.SetPress();
        }
        else
        {
            LeaderboardWorldTab.SetPress();
            LeaderboardLocalTab.SetRelease();
        }
    }

    /// <summary>
    /// Rounds up to the next whole hour, then moves to the coming Monday 03:00.
    /// </summary>
    public static DateTime NextWeekLeagueReset()
    {
        DateTime time = SynchronizedTime.Time;
        time = time.AddMilliseconds(100 - time.Millisecond);
        time = time.AddSeconds(60 - time.Second);
        time = time.AddMinutes(60 - time.Minute);
        // Wednesday 10:15:30.250 becomes 10:16:00.100 after the millisecond and second steps, then
        // 11:00:00.100. ((7-3)%7+1)*24+3-11 = 112 hours gives Monday 03:00:00.100. Sunday adds one
        // day, and Monday after 03:00 adds seven days.
        if (time.DayOfWeek == DayOfWeek.Monday && time.Hour <= 3)
            time = time.AddHours(3 - time.Hour);
        else
            time = time.AddHours(((7 - (int)time.DayOfWeek) % 7 + 1) * 24 + 3 - time.Hour);
        return time;
    }

    /// <summary>
    /// Switches to world scope and redraws; ShowLeaderboard fetches if the world cache is empty.
    /// </summary>
    public void ShowLeaderboardWorld()
    {
        leaderboardLocal = false;
        Show(currentType);
    }

    /// <summary>
    /// Switches to local scope and redraws; a missing or other-region cache triggers a fetch.
    /// </summary>
    public void ShowLeaderboardLocal()
    {
        leaderboardLocal = true;
        Show(currentType);
    }

    void Update()
    {
        if (needRefresh)
        {
            // Cleared before Show, so a redraw that sends a new request can set it again.
            needRefresh = false;
            Show(currentType);
        }
    }

    /// <summary>
    /// The clans tab falls to the default and logs an empty type; the week league place is added
    /// only on the week league tab.
    /// </summary>
    void SendAmplitude()
    {
        string type;
        switch (currentType)
        {
            case LeaderboardShowType.WeekLeague:
                type = "week_league";
                break;

            case LeaderboardShowType.ShortLeague:
                type = "short_league";
                break;

            case LeaderboardShowType.Leaderboard:
                if (leaderboardLocal)
                    type = "local";
                else
                    type = "global";
                break;

            default:
                type = string.Empty;
                break;
        }
        Dictionary<string,object> param = new Dictionary<string,object>()
        {
            { "type", type },
            { "battle_count", PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.DeathMatchStart) },
            { "level", StaticData.PlayerParams.Level },
            { "name", StaticData.PlayerParams.Name },
            { "country", StaticData.PlayerParams.Region},
            { "league", StaticData.PlayerParams.League }
        };
        if (currentType == LeaderboardShowType.WeekLeague)
            param.Add("week_league_place", playerPlaceInLeague);

        Amplitude.Instance.logEvent("leaderboards_open", param);
    }
}

using Dordevel.UI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>Leaderboards, week league, clans, chat and bots, against the game server.</summary>
public class OnlineTests
{
    static string[] RowNames(LeaderboardWindow window) =>
        window.PlayersRows.Where(r => r.gameObject.activeSelf).OrderBy(r => r.transform.GetSiblingIndex()).Select(r => Launch.Text(r, "playerName")).ToArray();

    [Fact]
    public void TheWeekLeagueTabListsTheGroupWithRewardRowsAndTheCountdown()
    {
        var league = 3;
        string a = "A" + Guid.NewGuid().ToString("N")[..6], b = "B" + Guid.NewGuid().ToString("N")[..6], me = "T" + Guid.NewGuid().ToString("N")[..6];
        // Three more rivals, so that even a new database's group reaches the places of the way down.
        var rivals = new[] { a, b, "C1", "C2", "C3" }.Select(n => Server.PutPlayer(n, 1000)).ToArray();
        var player = Launch.NewPlayerId();
        Server.PutPlayer(me, 0, id: player);
        foreach (var id in rivals.Append(player)) Server.Query($"update users set league = {league} where id = '{id}'; select * from getWeekLeagueExp('{id}')");
        Server.PutPlayer(a, 1900, id: rivals[0]);
        Server.PutPlayer(b, 1500, id: rivals[1]);

        Launch.Hangar(playerId: player, name: me);
        StaticData.PlayerParams.League = league;
        Launch.Find<HungarBottomBar>().League();
        var window = Launch.Find<LeaderboardWindow>();
        Assert.True(EngineLoop.RunUntil(() => window.PlayersRows.Count(r => r.gameObject.activeSelf) >= 6, 10));
        var names = RowNames(window).ToList();
        Assert.True(names.IndexOf(a) < names.IndexOf(b));
        Assert.True(names.IndexOf(b) < names.IndexOf(me));
        Assert.True(window.RewardsRows.Count(r => r.gameObject.activeSelf) >= 2);
        // The last reward row (the way down) stands above the place after max(group - 5, 5).
        int group = LeaderboardWindow.GetWeekLeague().Count, lastReward = window.RewardsRows.Where(r => r.gameObject.activeSelf).Max(r => r.transform.GetSiblingIndex());
        var below = window.PlayersRows.Single(r => r.gameObject.activeSelf && r.transform.GetSiblingIndex() == lastReward + 1);
        Assert.Equal((Math.Max(group - 5, 5) + 1).ToString(), Launch.Text(below, "place"));
        Assert.NotEqual("weekLeague_descr", Launch.Text(window.LeaderboardLeagueTop, "description"));
        var timer = window.LeaderboardLeagueTop.GetComponentInChildren<LeaderboardTimer>();
        Assert.Matches(@"^\d\dh$", Launch.Text(timer, "hour"));
    }

    [Fact]
    public void TheWorldLocalAndClanTopsAndTheOfflineLock()
    {
        var player = Launch.NewPlayerId();
        // The most experience there can be, so that no player that earlier runs left stands above.
        Server.PutPlayer("Far", int.MaxValue, "zz");
        Launch.Hangar(playerId: player);
        ScreenController.Show<LeaderboardWindow>();
        var window = Launch.Find<LeaderboardWindow>();
        window.Show(LeaderboardWindow.LeaderboardShowType.Leaderboard);
        window.ShowLeaderboardWorld();
        Assert.True(EngineLoop.RunUntil(() => RowNames(window).FirstOrDefault() == "Far", 10));
        Assert.Equal("1", Launch.Text(window.PlayersRows[0], "place"));
        window.ShowLeaderboardLocal();
        Assert.True(EngineLoop.RunUntil(() => RowNames(window).Contains("Tester"), 10));
        Assert.DoesNotContain("Far", RowNames(window));
        // The empty top of a region with nobody in it: once its answer is in, the window stops asking.
        StaticData.PlayerParams.Region = "q" + Guid.NewGuid().ToString("N")[..6];
        window.ShowLeaderboardLocal();
        EngineLoop.RunUntil(() => false, 3);
        var console = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        try
        {
            EngineLoop.RunUntil(() => false, 2);
        }
        finally
        {
            Console.SetOut(console);
        }
        Assert.DoesNotContain("get local top", log.ToString());

        Launch.Fresh(null, keepData: true);
        EngineLoop.LoadScene("Load");
        Assert.True(EngineLoop.RunUntil(() => Launch.Find<AutorizationErrorWindow>() is var w && w != null && Launch.Field<Action>(w, "onDisagree") != null, 20));
        Launch.Find<AutorizationErrorWindow>().Continue();
        Assert.True(EngineLoop.RunUntil(() => Launch.Find<HungarTopBar>()?.gameObject.activeInHierarchy == true, 30));
        ScreenController.Show<LeaderboardWindow>();
        Assert.Equal(Localizator.s("notAutorized").ToUpper(), Launch.Find<LeaderboardWindow>().Message.text);
    }

    [Fact]
    public void TheLeagueButtonShowsThePlaceAndTheEndOfAWeekGrantsTheReward()
    {
        var player = Launch.NewPlayerId();
        Server.PutPlayer("Tester", 500, id: player);
        // Earlier runs' players of that week are left out, so that this one is first in its group.
        Server.Query("delete from week_league where week = currentWeek() - interval '7 days' and player like 'wtest%'");
        Server.Query($"insert into week_league values ('{player}', currentWeek() - interval '7 days', 1, 0, 0, 0, false)");
        float money = 0;
        Launch.Hangar(playerId: player);
        Assert.True(EngineLoop.RunUntil(() => Launch.Find<LeagueRewardWindow>() != null, 10));
        Assert.Equal(2, StaticData.PlayerParams.League);
        money = LeagueList.GetRewards(2, 2).Where(p => p.Type == PlayerInfo.Param.Money).Sum(p => p.Value);
        Assert.True(EngineLoop.RunUntil(() => PlayerInfo.Get(PlayerInfo.Param.Money) >= 1000 + money, 5));

        var button = Launch.Find<LeagueButton>();
        Assert.True(EngineLoop.RunUntil(() => LeaderboardWindow.GetWeekLeaguePlace() > 0, 10));
        Launch.Frames(120);
        Assert.Equal(LeaderboardWindow.GetWeekLeaguePlace().ToString(), Launch.Text(button, "place"));
        Assert.Equal(Launch.Field<Color>(button, "upColor"), Launch.Field<Image>(button, "fieldOn").color);
    }
}

/// <summary>Clans: create, search, join, members, kick and leave.</summary>
public class ClanTests
{
    static ClanWindow OpenClans(string player, string name)
    {
        Launch.Hangar(playerId: player, name: name);
        StaticData.PlayerParams.Level = 5;
        DataBaseManager.SendPlayerInfo();
        Launch.Find<HungarRightBar>().ShowClan();
        Launch.Frames(10);
        return Launch.Find<ClanWindow>();
    }

    static string Unique(string prefix) => prefix + Guid.NewGuid().ToString("N")[..8];

    [Fact]
    public void AnOwnerCreatesAClanAndKicksAMember()
    {
        var owner = Launch.NewPlayerId();
        var window = OpenClans(owner, "Owner");
        window.CreateClan();
        var popup = Launch.Find<CreateClanPopup>();
        popup.NameInput.text = "ab";
        popup.Create();
        Assert.Equal(Localizator.s("clan_name_length"), popup.Message.text);
        var clanName = Unique("Wolves");
        popup.NameInput.text = clanName;
        popup.Create();
        Assert.True(EngineLoop.RunUntil(() => !string.IsNullOrEmpty(StaticData.PlayerParams.Clan), 10));
        // The new owner sees his clan's members list.
        Assert.True(EngineLoop.RunUntil(() => window.GetComponentsInChildren<LeaderboardPlayerWithButton>().Length == 1, 10));

        var member = Server.PutPlayer("Member", 100);
        Server.Query($"select * from joinClan('{member}', '{StaticData.PlayerParams.Clan}')");
        window.Show(2);
        Assert.True(EngineLoop.RunUntil(() => window.GetComponentsInChildren<LeaderboardPlayerWithButton>().Length == 2, 10));
        var memberRow = window.GetComponentsInChildren<LeaderboardPlayerWithButton>().First(r => Launch.Text(r, "playerName") == "Member");
        memberRow.OnButtonClick();
        Launch.Frames(20);
        Launch.Find<PopupWindow>().Ok();
        Assert.True(EngineLoop.RunUntil(() => Server.Query($"select coalesce(clan, 'none') from users where id = '{member}'")[0][0] == "none", 10));
    }

    [Fact]
    public void APlayerSearchesJoinsAndLeavesAClan()
    {
        var rivalOwner = Server.PutPlayer("RivalOwner", 5000);
        var clanName = Unique("Hawks");
        var clanId = Server.Query($"select * from createClan('{rivalOwner}', '{clanName}')")[0][0];

        var window = OpenClans(Launch.NewPlayerId(), "Joiner");
        var search = Launch.Field<ClanSearchField>(window, "searchField");
        Assert.True(EngineLoop.RunUntil(() => ClanWindow.ClansList.Any(c => c.Name == clanName), 10));
        search.Input.text = clanName;
        var rows = window.GetComponentsInChildren<ClanRow>();
        Assert.Single(rows);
        Assert.Equal(clanName, Launch.Text(rows[0], "name"));

        rows[0].Click();
        var join = Launch.Field<ClanJoinField>(window, "clanJoinField");
        Assert.True(EngineLoop.RunUntil(() => window.GetComponentsInChildren<LeaderboardPlayerWithButton>().Any(r => Launch.Text(r, "playerName") == "RivalOwner"), 10));
        join.Click();
        Assert.True(EngineLoop.RunUntil(() => StaticData.PlayerParams.Clan == clanId, 10));
        // The window shows the new state: the header counts the player, who is listed, under the leave button.
        var header = Launch.Field<ClanNameField>(window, "clanNameField");
        Assert.True(EngineLoop.RunUntil(() => header.Members.text == "2/50" && window.GetComponentsInChildren<LeaderboardPlayerWithButton>().Length == 2, 10));
        Assert.Equal(Localizator.s("clan_leave").ToUpper(), join.ButtonText.text);

        join.Click();
        Assert.True(EngineLoop.RunUntil(() => string.IsNullOrEmpty(StaticData.PlayerParams.Clan), 10));
        Assert.False(join.gameObject.activeSelf);
        Assert.Empty(window.GetComponentsInChildren<LeaderboardPlayerWithButton>());
        Assert.True(EngineLoop.RunUntil(() => window.GetComponentsInChildren<ClanRow>().Any(r => Launch.Text(r, "name") == clanName), 10));
        Assert.Equal("none", Server.Query($"select coalesce(clan, 'none') from users where id = '{GameCenterManager.PlayerID}'")[0][0]);
    }
}

/// <summary>The common and clan chats.</summary>
public class ChatTests
{
    [Fact]
    public void TheChatShowsTheServersMessagesInOrderAndSendsNewOnes()
    {
        var other = Server.PutPlayer("Talker", 10);
        Server.Query($"select sendcommonchat('{other}', 'first'); select sendcommonchat('{other}', 'second')");
        var writer = "W" + Guid.NewGuid().ToString("N")[..8];
        Launch.Hangar(name: writer);
        var right = Launch.Find<HungarRightBar>();
        var chat = Launch.Field<HungarChat>(right, "chatWindow");
        right.ShowHideChat();
        Assert.True(EngineLoop.RunUntil(() => HungarChatData.CommonMessages.Any(m => m.Message == "second"), 10));
        var texts = chat.GetComponentsInChildren<HungarChatMessage>().Select(m => m.GetComponent<Text>().text).ToList();
        Assert.True(texts.FindLastIndex(t => t.Contains("first")) < texts.FindLastIndex(t => t.Contains("second")));

        var input = Launch.Field<InputField>(chat, "inputField");
        input.text = "";
        chat.SendMessage();
        input.text = new string('x', 300);
        chat.SendMessage();
        Assert.Equal("", input.text);
        Assert.True(EngineLoop.RunUntil(() => HungarChatData.CommonMessages.Any(m => m.Name == writer), 10));
        var mine = HungarChatData.CommonMessages.Last(m => m.Name == writer);
        Assert.Equal(250, mine.Message.Length);
        Assert.Equal(HungarChatData.MessageType.Player, mine.Type);
    }

    [Fact]
    public void OfflineTheChatShowsItsNotice()
    {
        Launch.Hangar();
        Launch.Fresh(null, keepData: true);
        EngineLoop.LoadScene("Load");
        Assert.True(EngineLoop.RunUntil(() => Launch.Find<AutorizationErrorWindow>() is var w && w != null && Launch.Field<Action>(w, "onDisagree") != null, 20));
        Launch.Find<AutorizationErrorWindow>().Continue();
        Assert.True(EngineLoop.RunUntil(() => Launch.Find<HungarTopBar>()?.gameObject.activeInHierarchy == true, 30));
        var right = Launch.Find<HungarRightBar>();
        right.ShowHideChat();
        Assert.True(Launch.Field<GameObject>(Launch.Field<HungarChat>(right, "chatWindow"), "offlineMessage").activeSelf);
    }
}

/// <summary>Bots from the server and the week league window after a battle.</summary>
public class BotsAndWeekLeagueTests
{
    [Fact]
    public void StartingABattleAsksTheServerForBotsNearThePlayersLevel()
    {
        var names = new[] { "Bot" + Guid.NewGuid().ToString("N")[..6], "Bot" + Guid.NewGuid().ToString("N")[..6] };
        foreach (var n in names) Server.PutPlayer(n, 200);
        Server.PutPlayer("TooStrong", 5000000);
        Launch.Hangar(name: "Me" + Guid.NewGuid().ToString("N")[..6]);
        Launch.Find<HungarController>().StartMission();
        Assert.True(EngineLoop.RunUntil(() => DataBaseManager.BotsParams.Count > 0, 10));
        Assert.All(DataBaseManager.BotsParams, b => Assert.True(b.Experience <= Constants.AllExpToLevel(2)));
        Assert.DoesNotContain(DataBaseManager.BotsParams, b => b.PlayerParams.Name == "TooStrong");
        Assert.All(DataBaseManager.BotsParams, b => Assert.InRange(b.PlayerParams.TankID, 0, 3));
    }

    [Fact]
    public void TheWeekLeagueWindowMovesThePlayerUpByTheGainedExperience()
    {
        var player = Launch.NewPlayerId();
        string a = "A" + Guid.NewGuid().ToString("N")[..6], me = "T" + Guid.NewGuid().ToString("N")[..6];
        var rival = Server.PutPlayer(a, 0);
        Server.PutPlayer(me, 0, id: player);
        foreach (var id in new[] { rival, player }) Server.Query($"update users set league = 4 where id = '{id}'; select * from getWeekLeagueExp('{id}')");
        Server.PutPlayer(a, 300, id: rival);
        Launch.Hangar(playerId: player, name: me);
        LeaderboardWindow.RequestWeekLeague();
        Assert.True(EngineLoop.RunUntil(() => LeaderboardWindow.GetWeekLeague().Any(p => p.ID == player) && LeaderboardWindow.GetWeekLeague().Any(p => p.ID == rival), 10));
        int before = LeaderboardWindow.GetWeekLeaguePlace();
        bool over = false;
        FightUI.WeekLeagueWindow.Show(1000, () => over = true);
        Launch.Frames(400);
        Assert.True(over);
        var rows = Launch.Find<FightUI.WeekLeagueWindow>().GetComponentsInChildren<LeaderboardPlayer>();
        var mine = rows.First(r => Launch.Text(r, "playerName") == me);
        Assert.True(int.Parse(Launch.Text(mine, "place")) < before);
    }
}

using UnityEngine;

/// <summary>The end of a battle: the result window, its money rule and the way back to the hangar.</summary>
public class ResultTests
{
    static MapActiveObject Player => WorldController.PlayerMachine;

    /// <summary>Ends the match with the player at the given score and goes on from the scoreboard, as its Next button does.</summary>
    static GameWonWindow End(float score, int mission = 0, int step = 13)
    {
        BattleTests.Battle(mission);
        Dordevel.SavePrefs.SetInt("HungarTutorial", step, false);
        BattlePlayTests.CalmBots();
        if (score < 0) DeathmatchStatistics.AddValue(WorldController.TankDuelistMapActiveList[0], DeathmatchStatistics.StatParamType.Score, -score);
        else DeathmatchStatistics.AddValue(Player, DeathmatchStatistics.StatParamType.Score, score);
        GameController.instance.GameOver();
        Launch.Frames(400);
        Launch.Find<DeathmatchStatistics>().Solbetia();
        Launch.Frames(120);
        var window = Launch.Find<GameWonWindow>();
        Assert.True(window.gameObject.activeSelf);
        return window;
    }

    [Fact]
    public void AWonDeathmatchPaysItsMoneyAndGoesBackToTheHangarThroughTheWeekLeague()
    {
        var window = End(500);
        float paid = GameController.GameStatsCounter.GetStats(GameStatsCounter.StatType.MoneyGain);
        Assert.True(Launch.Field<GameObject>(window, "WonTitle").activeSelf);
        // 100 for the win, score × 0.1, and the mission's bonus of score × 1 × 0.1.
        Assert.Equal(100 + 50 + 50, paid);
        Assert.Equal("1", Launch.Text(window, "TokenCount"));
        window.NoBonus();
        Assert.True(EngineLoop.RunUntil(() => EngineLoop.ActiveScene == "Hungar", 30));
    }

    [Fact]
    public void ALostDeathmatchPaysThirtyAndTheVideoDoublesIt()
    {
        var window = End(-500, mission: 1);
        Assert.True(Launch.Field<GameObject>(window, "LoseTitle").activeSelf);
        float score = DeathmatchStatistics.GetValue(Player, DeathmatchStatistics.StatParamType.Score);
        // The mission's bonus is added to the score before the window reads it.
        Assert.Equal(30 + score * 0.1f, GameController.GameStatsCounter.GetStats(GameStatsCounter.StatType.MoneyGain), 1);
        float money = PlayerInfo.Get(PlayerInfo.Param.Money);
        window.WithBonus();
        Launch.Frames(60);
        Assert.Equal(money + GameController.GameStatsCounter.GetStats(GameStatsCounter.StatType.MoneyGain), PlayerInfo.Get(PlayerInfo.Param.Money), 1);
    }

    [Fact]
    public void ATutorialBattleMovesTheHangarTutorialOn()
    {
        End(500, step: 9);
        Assert.Equal(10, HungarTutorial.GetStep());
    }
}

/// <summary>The pause window, from the HUD's pause button.</summary>
public class PauseTests
{
    static PauseWindow Pause()
    {
        BattleTests.Battle();
        WorldController.FightUi.PauseShow();
        Launch.Frames(30);
        Assert.True(PauseWindow.IsActive);
        return Launch.Find<PauseWindow>();
    }

    [Fact]
    public void ThePauseWindowResumesRestartsAndShowsTheQualitySettings()
    {
        var pause = Pause();
        pause.Play();
        Launch.Frames(30);
        Assert.False(PauseWindow.IsActive);

        WorldController.FightUi.PauseShow();
        pause.ShowQuality();
        var quality = Launch.Find<QualityWindow>();
        Assert.True(quality.gameObject.activeSelf);
        quality.Back();
        Assert.True(pause.gameObject.activeSelf);

        GameController.GameStatsCounter.Add(GameStatsCounter.StatType.MoneyGain, 10);
        pause.Retry();
        Assert.True(EngineLoop.RunUntil(() => GameController.isGame && Time.timeScale > 0, 30, 0));
        Assert.Equal(0, GameController.GameStatsCounter.GetStats(GameStatsCounter.StatType.MoneyGain));
    }

    [Fact]
    public void QuittingFromThePauseGoesBackToTheHangar()
    {
        Pause().Home();
        Assert.True(EngineLoop.RunUntil(() => EngineLoop.ActiveScene == "Hungar", 30));
    }
}

/// <summary>The battle HUD's warnings and the top panel's countdown.</summary>
public class HudTests
{
    [Fact]
    public void TheHudWarnsOfHitsAndCountsTheLastTenSecondsDown()
    {
        BattleTests.Battle();
        BattlePlayTests.CalmBots();
        var player = WorldController.PlayerMachine;
        player.Hit(1, player.position, -StaticController.Camera.transform.forward, WorldController.TankDuelistMapActiveList[0], Weapon.WeaponType.Maingun);
        Launch.Frames(6);
        Assert.True(Launch.Field<UnityEngine.UI.Image>(Launch.Find<FightUI.HitWarning>(), "top").color.a > 0.5f);

        var top = WorldController.FightUi.TopPanel;
        bool ended = false;
        top.StartTimer(12, () => ended = true);
        Launch.Frames(60 * 4);
        var countdown = Launch.Field<UnityEngine.UI.Text>(top, "endText");
        Assert.True(countdown.gameObject.activeSelf);
        Assert.Equal("8", countdown.text);
        Assert.False(top.TimerMinutes.gameObject.activeSelf);
        Assert.True(EngineLoop.RunUntil(() => ended, 20, 0));
    }
}

/*
 * Ends battles and checks what comes after them: the result window's money and reward buttons, the
 * pause window's actions and the battle HUD's markers, messages and countdown. The End helper sets
 * up a battle, premium, the saved hangar tutorial step and a score, then Finish ends the match and
 * steps through the scoreboard to the result window. The money tests compare against
 * GameController.GameStatsCounter's MoneyGain, which is the sum the window pays out, and against
 * PlayerInfo's Money read before a button is pressed. Scene changes are awaited by waiting until
 * the active scene is "Hungar".
 */
using UnityEngine;

/// <summary>The end of a battle: the result window, its money rule and the way back to the hangar.</summary>
public class ResultTests
{
    static MapActiveObject Player => WorldController.PlayerMachine;

    /// <summary>Ends the match with the player at the given score and goes on from the scoreboard, as its Next button does.</summary>
    static GameWonWindow End(float score, int mission = 0, int step = 13, bool premium = false)
    {
        BattleTests.Battle(mission);
        // Premium is granted before the match ends so that the result window is built for a
        // premium player.
        if (premium) StaticData.SetPremium(3600);
        Dordevel.SavePrefs.SetInt("HungarTutorial", step, false);
        BattlePlayTests.CalmBots();
        if (score < 0) DeathmatchStatistics.AddValue(WorldController.TankDuelistMapActiveList[0], DeathmatchStatistics.StatParamType.Score, -score);
        else DeathmatchStatistics.AddValue(Player, DeathmatchStatistics.StatParamType.Score, score);
        return Finish();
    }

    /// <summary>Ends the running match and goes on from the scoreboard, as its Next button does.</summary>
    public static GameWonWindow Finish()
    {
        GameController.instance.GameOver();
        // The 400 frames let the game over sequence bring up the scoreboard, and the later 120
        // frames let the result window open before it is checked.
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
        // Mission 0 with a score of 500: 100 + 500 × 0.1 + 500 × 1 × 0.1 = 200.
        var window = End(500);
        float paid = GameController.GameStatsCounter.GetStats(GameStatsCounter.StatType.MoneyGain);
        Assert.True(Launch.Field<GameObject>(window, "WonTitle").activeSelf);
        // 100 for the win, score × 0.1, and the mission's bonus of score × 1 × 0.1.
        Assert.Equal(100 + 50 + 50, paid);
        Assert.Equal("1", Launch.Text(window, "TokenCount"));
        // NoBonus takes only the plain reward and leaves for the hangar.
        window.NoBonus();
        Assert.True(EngineLoop.RunUntil(() => EngineLoop.ActiveScene == "Hungar", 30));
    }

    [Fact]
    public void ALostDeathmatchPaysThirtyAndTheVideoDoublesIt()
    {
        // A score of -500 goes to an enemy, so the player's own score is whatever the mission's
        // bonus leaves. The test reads that score back rather than assuming it.
        var window = End(-500, mission: 1);
        Assert.True(Launch.Field<GameObject>(window, "LoseTitle").activeSelf);
        float score = DeathmatchStatistics.GetValue(Player, DeathmatchStatistics.StatParamType.Score);
        // The mission's bonus is added to the score before the window reads it.
        Assert.Equal(30 + score * 0.1f, GameController.GameStatsCounter.GetStats(GameStatsCounter.StatType.MoneyGain), 1);
        // Money is read after the window has opened, so the video's payment can be measured
        // against it.
        float money = PlayerInfo.Get(PlayerInfo.Param.Money);
        // The video pays MoneyGain once more, which the test checks as money read before plus
        // MoneyGain: the doubling of the reward.
        window.WithBonus();
        Launch.Frames(60);
        Assert.Equal(money + GameController.GameStatsCounter.GetStats(GameStatsCounter.StatType.MoneyGain), PlayerInfo.Get(PlayerInfo.Param.Money), 1);
        // Once the video has paid, neither button pays or moves the rewards again.
        var left = window.LeftReward.transform.position;
        window.WithBonus();
        window.NoBonus();
        Launch.Frames(10);
        Assert.Equal(money + GameController.GameStatsCounter.GetStats(GameStatsCounter.StatType.MoneyGain), PlayerInfo.Get(PlayerInfo.Param.Money), 1);
        // The reward's position is compared exactly, so any movement of the reward fails the
        // check.
        Assert.Equal(left, window.LeftReward.transform.position);
    }

    [Fact]
    public void APremiumPlayerIsOfferedTheDoubleRewardWithoutAVideo()
    {
        var window = End(500, premium: true);
        // For a premium player the premium reward replaces the left, video-based reward.
        Assert.True(window.PremiumReward.gameObject.activeSelf);
        Assert.False(window.LeftReward.gameObject.activeSelf);
        float money = PlayerInfo.Get(PlayerInfo.Param.Money);
        // GetPremium pays MoneyGain with no video and then leads back to the hangar.
        window.GetPremium();
        Assert.Equal(money + GameController.GameStatsCounter.GetStats(GameStatsCounter.StatType.MoneyGain), PlayerInfo.Get(PlayerInfo.Param.Money), 1);
        Assert.True(EngineLoop.RunUntil(() => EngineLoop.ActiveScene == "Hungar", 30));
    }

    [Fact]
    public void ATutorialBattleMovesTheHangarTutorialOn()
    {
        // Step 9 is the step the hangar tutorial sets when the tutorial battle is chosen, and the
        // end of that battle must move it to 10.
        End(500, step: 9);
        Assert.Equal(10, HungarTutorial.GetStep());
    }
}

/// <summary>The pause window, from the HUD's pause button.</summary>
public class PauseTests
{
    /// <summary>
    /// Opens the pause from the HUD button in a fresh battle and waits 30 frames for the window to
    /// become active.
    /// </summary>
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

        // The pause is opened again, because Play closed it.
        WorldController.FightUi.PauseShow();
        pause.ShowQuality();
        var quality = Launch.Find<QualityWindow>();
        Assert.True(quality.gameObject.activeSelf);
        // Back from the quality window must return to the pause window, not to the game.
        quality.Back();
        Assert.True(pause.gameObject.activeSelf);

        // 10 is added to MoneyGain so that Retry's reset of the counter to 0 can be seen.
        GameController.GameStatsCounter.Add(GameStatsCounter.StatType.MoneyGain, 10);
        pause.Retry();
        // A time scale above zero shows that the pause's stop of time has been lifted in the
        // restarted game.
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

/// <summary>The battle HUD: what it shows of the enemies, its messages and warnings, and the top panel's countdown.</summary>
public class HudTests
{
    [Fact]
    public void AnEnemyInSightGetsAMarkerAHealthBarAndDamageNumbersAndItsKillAFightMessage()
    {
        BattleTests.Battle();
        BattlePlayTests.CalmBots();
        var player = WorldController.PlayerMachine;
        var sight = WorldController.FightUi.CameraControll.CameraTransform;
        var enemy = WorldController.TankDuelistMapActiveList[0];
        // Scaling the camera's forward by (1, 0, 1) drops its vertical part before normalising.
        // For example, (0, -0.6, 0.8) becomes (0, 0, 0.8) and then (0, 0, 1), so the enemy stands
        // 40 units straight ahead at the player's height.
        enemy.transform.position = player.position + Vector3.Scale(sight.forward, new Vector3(1, 0, 1)).normalized * 40;
        Launch.Frames(5);
        // The autotarget marker is matched by its private _target field to this exact enemy.
        Assert.Contains(Resources.FindObjectsOfTypeAll<FightUI.AutotargetSupportElement>(), e => e.Active && Launch.Field<MapActiveObject>(e, "_target") == enemy);
        var bar = Resources.FindObjectsOfTypeAll<FightUI.EnemyHealthBar>().Single(b => b.Active && b.NameText.text == enemy.Name);
        enemy.Hit(enemy.MaxHealth / 4, enemy.center, Vector3.forward, player, Weapon.WeaponType.Maingun);
        Launch.Frames(2);
        // After a quarter of max health is taken, the bar's fill must equal the enemy's health
        // value to three places.
        Assert.Equal(enemy.health, bar.Bar.fillAmount, 3);
        // The damage number, as a ram shows it.
        TargetDamage.Show("25", enemy.center);
        Assert.Contains(Resources.FindObjectsOfTypeAll<TargetDamageElement>(), e => e.gameObject.activeSelf && e.GetComponent<UnityEngine.UI.Text>().text == "25");

        // A 100000 ram hit kills the enemy, which should raise a ram kill message.
        enemy.Hit(100000, enemy.center, Vector3.forward, player, Weapon.WeaponType.Ram);
        var message = Launch.Find<FightUI.FightMessages>().TextField;
        Assert.True(message.gameObject.activeInHierarchy);
        // The damage made the player first, so the place message may show before the medal's.
        Assert.True(EngineLoop.RunUntil(() => message.text.StartsWith(Localizator.s("RamKill") + " +"), 5));
        Launch.Frames(30);
        // Thirty frames after the kill the dead enemy's health bar must be inactive.
        Assert.False(bar.Active);
    }

    [Fact]
    public void TheTutorialBattleHoldsTheGameUnderItsMissionMessage()
    {
        // The hangar opens at step 9, and the fight and mission 0 are chosen from it, which loads
        // the tutorial battle.
        Launch.Hangar(step: 9);
        Launch.Find<HungarBottomBar>().Fight();
        Launch.Find<MissionChooseWindow>().Choose(0);
        Assert.True(EngineLoop.RunUntil(() => Launch.Find<FightUI.MissionMessage>()?.gameObject.activeInHierarchy == true, 30));
        var message = Launch.Field<TutorialMessage>(Launch.Find<FightUI.MissionMessage>(), "tutorialMessage");
        Assert.True(EngineLoop.RunUntil(() => message.Message.text == Localizator.s("PilygonTutorial_message11"), 10, 0));
        Launch.Frames(30);
        // Time is stopped while the mission message is up and set back to 1 once the message is
        // hidden.
        Assert.Equal(0, Time.timeScale);
        message.Hide();
        Launch.Frames(30);
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void TheHudWarnsOfHitsAndCountsTheLastTenSecondsDown()
    {
        BattleTests.Battle();
        BattlePlayTests.CalmBots();
        var player = WorldController.PlayerMachine;
        // A 1 point hit, whose direction is against the camera's forward, is expected to light the
        // top edge of the hit warning above half opacity.
        player.Hit(1, player.position, -StaticController.Camera.transform.forward, WorldController.TankDuelistMapActiveList[0], Weapon.WeaponType.Maingun);
        Launch.Frames(6);
        Assert.True(Launch.Field<UnityEngine.UI.Image>(Launch.Find<FightUI.HitWarning>(), "top").color.a > 0.5f);

        var top = WorldController.FightUi.TopPanel;
        bool ended = false;
        top.StartTimer(12, () => ended = true);
        // 240 frames are four seconds at 60 frames a second, which the expected "8" (12 − 4) bears
        // out.
        Launch.Frames(60 * 4);
        var countdown = Launch.Field<UnityEngine.UI.Text>(top, "endText");
        Assert.True(countdown.gameObject.activeSelf);
        Assert.Equal("8", countdown.text);
        // In the last ten seconds the large countdown text replaces the minutes display.
        Assert.False(top.TimerMinutes.gameObject.activeSelf);
        Assert.True(EngineLoop.RunUntil(() => ended, 20, 0));
    }
}

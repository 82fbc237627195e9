using Dordevel.UI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>The hangar scene and its bars, windows and popups.</summary>
public class HangarTests
{
    [Fact]
    public void TheHangarOpensWithTheTopBarAndCountingIndicators()
    {
        Launch.Hangar(name: "Commander");
        var topBar = Launch.Find<HungarTopBar>();
        Assert.Equal("Commander", topBar.PlayerName.GetComponentInChildren<NameTextField>(true).text);
        Assert.Equal("Lv. 1", topBar.LevelText.text);
        Assert.Equal(ScreenController.GetCurrentScreen(), Launch.Find<HungarBottomBar>());

        var money = Resources.FindObjectsOfTypeAll<HungarUpperIndicator>().First(x => x.Key == PlayerInfo.Param.Money);
        Assert.Equal(PlayerInfo.Get(PlayerInfo.Param.Money).ToString("F0"), money.Text.text);
        PlayerInfo.Add(PlayerInfo.Param.Money, 500);
        Launch.Frames(3);
        Assert.True(float.Parse(money.Text.text) < PlayerInfo.Get(PlayerInfo.Param.Money));
        Launch.Frames(90);
        Assert.Equal(PlayerInfo.Get(PlayerInfo.Param.Money).ToString("F0"), money.Text.text);

        // The tank badge counts the affordable tanks that the garage has not shown yet, before it is first opened.
        PlayerInfo.Set(PlayerInfo.Param.Money, 200000);
        topBar.Shop();
        topBar.Back();
        var bottomBar = Launch.Find<HungarBottomBar>();
        int affordable = TankParamsList.Instant.TankParams.Count(t => !StaticData.BoughtTanks.Contains(t.ID) && PlayerInfo.Check(t.Price));
        Assert.True(affordable > 0);
        Assert.True(Launch.Field<GameObject>(bottomBar, "tanksWarningAvaible").activeSelf);
        Assert.Equal(affordable.ToString(), Launch.Text(bottomBar, "tanksWarningAvaibleText"));

        // Once the hangar is gone, its indicators no longer follow the player's money.
        EngineLoop.LoadScene("Hungar");
        Assert.True(EngineLoop.RunUntil(() => Launch.Find<HungarTopBar>() != topBar && Launch.Find<HungarTopBar>().gameObject.activeInHierarchy, 30));
        string shown = money.Text.text;
        PlayerInfo.Add(PlayerInfo.Param.Money, 500);
        Launch.Frames(90);
        Assert.Equal(shown, money.Text.text);
    }

    [Fact]
    public void FightOpensTheMissionChoiceAndStartMissionSpendsFuelOrAsksForIt()
    {
        Launch.Hangar();
        Launch.Find<HungarBottomBar>().Fight();
        Assert.IsType<MissionChooseWindow>(ScreenController.GetCurrentScreen());
        float fuel = PlayerInfo.Get(PlayerInfo.Param.Fuel);
        Launch.Find<MissionChooseWindow>().Choose(1);
        Assert.Equal(fuel - MissionData.Missions[1].FuelCost, PlayerInfo.Get(PlayerInfo.Param.Fuel));
        Assert.True(EngineLoop.RunUntil(() => EngineLoop.ActiveScene == "Winter", 20));

        Launch.Hangar();
        PlayerInfo.Set(PlayerInfo.Param.Fuel, 0);
        Launch.Find<HungarBottomBar>().Fight();
        Launch.Find<MissionChooseWindow>().Choose(0);
        Launch.Frames(30);
        Assert.True(Launch.Find<FuelInfoWindow>().gameObject.activeSelf);
        Assert.Equal("Hungar", EngineLoop.ActiveScene);
    }

    [Fact]
    public void TheBottomBarOpensItsScreensAndCountsAffordableUpgrades()
    {
        Launch.Hangar();
        var bar = Launch.Find<HungarBottomBar>();
        bar.Garage();
        Assert.IsType<TankShopWindow>(ScreenController.GetCurrentScreen());
        bar.Techno();
        Assert.IsType<TechnoWindow>(ScreenController.GetCurrentScreen());
        bar.League();
        Assert.IsType<LeaderboardWindow>(ScreenController.GetCurrentScreen());
        bar.Camouflages();
        Assert.IsType<CamouflagesShopWindow>(ScreenController.GetCurrentScreen());
        bar.Cards();
        Launch.Frames(30);
        Assert.True(Launch.Find<NotAwaibleWindow>().gameObject.activeSelf);

        ScreenController.Show<HungarBottomBar>();
        Assert.Equal("6", Launch.Text(bar, "technoWarningAvaibleText"));
        PlayerInfo.Set(PlayerInfo.Param.Money, 0);
        bar.Show();
        Assert.False(Launch.Field<GameObject>(bar, "technoWarningAvaible").activeSelf);
    }
}

/// <summary>The side bars, the top bar's buttons and the windows that they open.</summary>
public class HangarBarsTests
{
    [Fact]
    public void TheLeftBarShowsThePremiumButtonAfterThePremiumTutorialAndTheSaleCountdown()
    {
        Launch.Hangar();
        var left = Launch.Find<HungarLeftBar>();
        // Showing the shown bar again does not first hide it.
        left.Show();
        Assert.Equal(1f, left.GetComponent<CanvasGroup>().alpha);
        left.Refresh();
        Assert.False(Launch.Field<GameObject>(left, "premButton").activeSelf);
        Dordevel.SavePrefs.SetInt("PremiumTutorial_complete", 1);
        left.Refresh();
        Assert.True(Launch.Field<GameObject>(left, "premButton").activeSelf);
        StaticData.SetPremium(3600);
        left.Refresh();
        Assert.False(Launch.Field<GameObject>(left, "premButton").activeSelf);

        // The sale comes after a lost battle, for a player with only the starting tanks.
        PlayerStatsCounter.AddStat(PlayerStatsCounter.StatType.DeathMatchStart, 1);
        SalePopup.ShowStatic("test");
        Launch.Frames(30);
        Assert.True(Launch.Find<SalePopup>().gameObject.activeSelf);
        left.Refresh();
        Launch.Frames(10);
        Assert.True(Launch.Field<GameObject>(left, "saleButton").activeSelf);
        Assert.Matches(@"^23:59:\d\d$", Launch.Text(left, "saleButtonTimer"));
    }

    [Fact]
    public void TheRightBarShowsAndHidesTheChatAndOpensTheClanWindow()
    {
        Launch.Hangar();
        var right = Launch.Find<HungarRightBar>();
        var chat = Launch.Field<HungarChat>(right, "chatWindow");
        right.ShowHideChat();
        Launch.Frames(30);
        Assert.True(chat.gameObject.activeSelf);
        right.ShowHideChat();
        Assert.Equal(1f, right.GetComponent<CanvasGroup>().alpha);
        Launch.Frames(30);
        Assert.False(chat.gameObject.activeSelf);
        right.ShowClan();
        Assert.IsType<ClanWindow>(ScreenController.GetCurrentScreen());
    }

    [Fact]
    public void TheTopBarButtonsOpenTheirWindowsAndBackReturns()
    {
        Launch.Hangar();
        var top = Launch.Find<HungarTopBar>();
        top.Shop();
        Assert.IsType<ShopWindow>(ScreenController.GetCurrentScreen());
        top.Leaderboard();
        Assert.IsType<LeaderboardWindow>(ScreenController.GetCurrentScreen());
        top.Back();
        Assert.IsType<ShopWindow>(ScreenController.GetCurrentScreen());
        top.Back();
        Assert.IsType<HungarBottomBar>(ScreenController.GetCurrentScreen());
        Assert.False(top.BackButton.interactable);
        top.PlayerInfo();
        Assert.Equal("Tester", Launch.Find<PlayerInfoWindow>().Name.text);
        top.Settings();
        Launch.Frames(30);
        Assert.True(Launch.Find<SettingsWindow>().gameObject.activeSelf);
    }

    [Fact]
    public void ThePlayerNameWindowSavesTheNameAndFlagAndRefusesAShortName()
    {
        Launch.Hangar();
        ScreenController.Show<PlayerNameWindow>();
        var window = Launch.Find<PlayerNameWindow>();
        window.InputField.text = "ab";
        window.CheckInputLenght();
        Assert.False(window.Button.interactable);
        Assert.True(window.WarningText.gameObject.activeSelf);

        window.InputField.text = "Newcomer";
        window.CheckInputLenght();
        Assert.True(window.Button.interactable);
        window.ShowFlagMenu();
        window.FlagsMenu.Choose("de");
        window.Accept();
        Assert.Equal(("Newcomer", "de"), (StaticData.PlayerParams.Name, StaticData.PlayerParams.Region));
        Assert.Contains("Newcomer", Dordevel.SavePrefs.GetString("PlayerParams_str", "", true));
    }

    [Fact]
    public void SettingsAndQualityAreSaved()
    {
        Launch.Hangar();
        SettingsWindow.Show();
        var settings = Launch.Find<SettingsWindow>();
        settings.SoundToggle.isOn = false;
        settings.MusicToggle.isOn = false;
        Assert.Equal(0, Dordevel.SavePrefs.GetInt("Sound", 1));
        Assert.Equal(0, Dordevel.SavePrefs.GetInt("Music", 1));

        QualityWindow.Show();
        Assert.All(Launch.Find<QualityWindow>().QualitySettings, q => Assert.NotEqual(q.Type.ToString(), q.ScrollName.text));
        var resolution = Launch.Find<QualityWindow>().QualitySettings.First(x => x.Type == QualityWindow.QualityField.QualityType.Resolution).Scroll;
        int width = Screen.width;
        resolution.value = 0;
        Assert.Equal(0, PlayerPrefs.GetInt("Quality_Resolution", -1));
        Assert.True(Screen.width < width);
        QualityWindow.SetSettingStatic(QualityWindow.QualityField.QualityType.ShadowDistance, 0);
        Assert.Equal(0, PlayerPrefs.GetInt("Quality_ShadowDistance", -1));
        Assert.Equal(0f, UnityEngine.QualitySettings.shadowDistance);

        // After a crash the next launch goes back to the recommended settings.
        Launch.Fresh(keepData: true);
        FirstLevelLoad.Crash = true;
        QualityWindow.Show();
        Assert.Equal(Launch.Find<QualityWindow>().QualitySettings.First(x => x.Type == QualityWindow.QualityField.QualityType.ShadowDistance).Recomended,
            PlayerPrefs.GetInt("Quality_ShadowDistance", -1));
    }
}

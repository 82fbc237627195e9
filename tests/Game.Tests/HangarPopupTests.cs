using Dordevel.UI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>The hangar's popups.</summary>
public class HangarPopupTests
{
    [Fact]
    public void WhatIsNewShowsOncePerVersionAfterTheTutorial()
    {
        Launch.Hangar();
        Assert.True(Launch.Find<NewInUpdateWindow>().gameObject.activeSelf);
        Assert.Equal("What's new 1.2.2", Launch.Find<NewInUpdateWindow>().Title.text);

        var player = GameCenterManager.PlayerID;
        Launch.Fresh(player, keepData: true);
        EngineLoop.LoadScene("Load");
        Assert.True(EngineLoop.RunUntil(() => Launch.Find<HungarTopBar>()?.gameObject.activeInHierarchy == true, 30));
        Launch.Frames(30);
        Assert.Null(Launch.Find<NewInUpdateWindow>());
    }

    [Fact]
    public void ANewerServerVersionShowsTheUpdateWindowThatCanBeClosed()
    {
        Server.Query("update settings set value = '1.3.0' where name = 'version'");
        try
        {
            Launch.Hangar();
            Assert.True(EngineLoop.RunUntil(() => DataBasePing.NewVersionAvaible, 10));
            Launch.Find<HungarController>().TankShopWindow.Hide(null);
            EngineLoop.LoadScene("Hungar");
            Launch.Frames(30);
            var window = Launch.Find<UpdateAvaible>();
            Assert.True(window.gameObject.activeSelf);
            Assert.True(Launch.Field<GameObject>(window, "continueButton").activeSelf);
            window.Hide();
            Launch.Frames(30);
            Assert.False(window.gameObject.activeSelf);
        }
        finally
        {
            Server.Query("update settings set value = '1.2.2' where name = 'version'");
        }
    }

    [Fact]
    public void RateUsAsksOnceAndRemembersTheAnswer()
    {
        Launch.Hangar();
        RateUsWindow.ShowStatic();
        Launch.Frames(30);
        var window = Launch.Find<RateUsWindow>();
        Assert.True(window.isActive);
        window.NoRate();
        Assert.False(window.isActive);
        Assert.True(Dordevel.SavePrefs.HasKey("RateUs"));
        Launch.Frames(30);
        RateUsWindow.ShowStatic();
        Assert.False(window.isActive);
    }

    [Fact]
    public void TheSaleOfferShowsItsPriceAndItsPurchaseEndsUnpaid()
    {
        Launch.Hangar();
        ScreenController.Init<ShopWindow>();
        PlayerStatsCounter.AddStat(PlayerStatsCounter.StatType.DeathMatchStart, 1);
        SalePopup.ShowStatic("test");
        Launch.Frames(30);
        var sale = Launch.Find<SalePopup>();
        Assert.Equal("$4.99", Launch.Text(sale, "buttonPrice"));
        Assert.Equal("150000", Launch.Text(sale, "moneyText"));
        float money = PlayerInfo.Get(PlayerInfo.Param.Money);
        sale.Buy();
        Launch.Frames(30);
        Assert.Equal(money, PlayerInfo.Get(PlayerInfo.Param.Money));
        Assert.DoesNotContain(5, StaticData.BoughtTanks);
        Assert.Equal(Localizator.s("donate_fail"), PopupWindow.ShownTitle);
    }

    [Fact]
    public void TheLeagueRewardWindowGrantsTheReward()
    {
        Launch.Hangar();
        float money = PlayerInfo.Get(PlayerInfo.Param.Money), gold = PlayerInfo.Get(PlayerInfo.Param.PremiumMoney);
        LeagueRewardWindow.ShowStatic(1, 2, 0, true);
        Launch.Frames(180);
        var rewards = LeagueList.GetRewards(1, 2);
        Assert.Equal(money + rewards.Where(p => p.Type == PlayerInfo.Param.Money).Sum(p => p.Value), PlayerInfo.Get(PlayerInfo.Param.Money));
        Assert.Equal(gold + rewards.Where(p => p.Type == PlayerInfo.Param.PremiumMoney).Sum(p => p.Value), PlayerInfo.Get(PlayerInfo.Param.PremiumMoney));
        Assert.Equal(rewards.First(p => p.Type == PlayerInfo.Param.Money).Value.ToString("F0"), Launch.Text(Launch.Find<LeagueRewardWindow>(), "coinText"));
    }

    [Fact]
    public void TheHangarCameraMovesToItsPresetPositions()
    {
        Launch.Hangar();
        var camera = Launch.Find<HungarCamera>();
        HungarCamera.MovePositionStatic(HungarCamera.CameraPositionType.Top);
        Launch.Frames(90);
        var top = camera.CameraPositions.First(p => p.Type == HungarCamera.CameraPositionType.Top);
        Assert.True((camera.RotatePoint.localPosition - top.PointPosition).magnitude < 0.01f);
        HungarCamera.MovePositionStatic(HungarCamera.CameraPositionType.Center);
        Launch.Frames(90);
        var center = camera.CameraPositions.First(p => p.Type == HungarCamera.CameraPositionType.Center);
        Assert.True((camera.RotatePoint.localPosition - center.PointPosition).magnitude < 0.01f);
    }
}

/*
 * Exercises the hangar's shops through their windows: buying currency, premium and tanks, buying
 * and equipping camouflages and decals, buying, delivering and installing upgrades, and refilling
 * fuel. Each test opens a window from the hangar or ScreenController, calls its buttons' methods,
 * and checks the results in PlayerInfo, StaticData, the saved prefs and the title of the popup
 * shown. Packs paid by a video are credited at once, while paid packs stay unpaid unless
 * Purchaser.PaidForTests is set. Several tests relaunch with the same player id and keepData, so
 * that what the boot reads back from the save can be checked. The Pack helper picks a purchase by
 * its type and by whether it is paid by video.
 */
using Dordevel.Purchasing;
using Dordevel.UI;
using UnityEngine;

/// <summary>The currency, premium and tank shops, camouflages, upgrades and fuel.</summary>
public class ShopTests
{
    /// <summary>
    /// First throws if there is no purchase of that type with the asked AdVideo flag.
    /// </summary>
    static ShopWindowPurchases Pack(ShopWindowPurchases.PurchaseType type, bool ad) => ShopWindowPurchasesList.GetPurchases(type).First(p => p.AdVideo == ad);

    [Fact]
    public void TheCurrencyShopListsItsTabsCreditsAFreePackAndLeavesAPaidOneUnpaid()
    {
        Launch.Hangar();
        // ShopType.Gold is passed as the window's argument so that it opens on the premium
        // currency tab.
        ScreenController.Show<ShopWindow>(new object[] { ShopWindow.ShopType.Gold });
        var shop = Launch.Find<ShopWindow>();
        // Two frames let the window fill its item list and indicator before they are read.
        Launch.Frames(2);
        // The indicator shows the amount with no decimals, so 150.0 shows as "150".
        Assert.Equal(PlayerInfo.Get(PlayerInfo.Param.PremiumMoney).ToString("F0"), shop.PremiumMoneyIndicator.Text.text);
        var items = shop.ItemsParent.GetComponentsInChildren<ShopItemField>();
        // One item field is expected for each PremiumMoney purchase, whether it is paid by video
        // or by money.
        Assert.Equal(ShopWindowPurchasesList.GetPurchases(ShopWindowPurchases.PurchaseType.PremiumMoney).Count, items.Length);
        Assert.Equal("$1.99", items.Select(i => i.PriceText.text).First(t => t.StartsWith("$")));

        float gold = PlayerInfo.Get(PlayerInfo.Param.PremiumMoney);
        var free = Pack(ShopWindowPurchases.PurchaseType.PremiumMoney, true);
        // A video pack is credited at once by its Value.
        shop.Buy(free.ID);
        Assert.Equal(gold + free.Value, PlayerInfo.Get(PlayerInfo.Param.PremiumMoney));

        // The paid pack is not charged, leaves the balance unchanged and shows the donate_fail
        // popup.
        shop.Buy(Pack(ShopWindowPurchases.PurchaseType.PremiumMoney, false).ID);
        Assert.Equal(gold + free.Value, PlayerInfo.Get(PlayerInfo.Param.PremiumMoney));
        Assert.Equal(Localizator.s("donate_fail"), PopupWindow.ShownTitle);
    }

    [Fact]
    public void APaidPackIsCreditedWhenTheStorePays()
    {
        Launch.Hangar();
        ScreenController.Show<ShopWindow>();
        var pack = Pack(ShopWindowPurchases.PurchaseType.Money, false);
        float money = PlayerInfo.Get(PlayerInfo.Param.Money);
        // The flag makes the store report the purchase as paid; finally resets it so that later
        // tests see the default unpaid store.
        Purchaser.PaidForTests = true;
        try { Launch.Find<ShopWindow>().Buy(pack.ID); }
        finally { Purchaser.PaidForTests = false; }
        Assert.Equal(money + pack.Value, PlayerInfo.Get(PlayerInfo.Param.Money));
        // InappDone counts the purchase that succeeded.
        Assert.Equal(1, StaticData.InappDone);
    }

    [Fact]
    public void OfflineTheShopsAreLocked()
    {
        Launch.Hangar();
        // The player id variable is cleared and the game is relaunched with its data kept, so the
        // boot has no player id. This is the offline case.
        Environment.SetEnvironmentVariable("GAME_PLAYER_ID", null);
        Launch.Fresh(null, keepData: true);
        EngineLoop.LoadScene("Load");
        // The wait is not only for the error window but also for its private onDisagree action to
        // be set, before Continue is pressed.
        Assert.True(EngineLoop.RunUntil(() => Launch.Find<AutorizationErrorWindow>() is var w && w != null && Launch.Field<Action>(w, "onDisagree") != null, 20));
        Launch.Find<AutorizationErrorWindow>().Continue();
        Assert.True(EngineLoop.RunUntil(() => Launch.Find<HungarTopBar>()?.gameObject.activeInHierarchy == true, 30));
        Launch.Frames(30);
        ScreenController.Show<ShopWindow>();
        Assert.Equal(Localizator.s("shop_lock_offline_title"), PopupWindow.ShownTitle);
        // The shop is refused with the offline lock popup, and the bottom bar stays the current
        // screen.
        Assert.IsType<HungarBottomBar>(ScreenController.GetCurrentScreen());
    }

    [Fact]
    public void ThePremiumShopListsItsPacksAndAPaidPackEndsUnpaid()
    {
        Launch.Hangar();
        // The premium tutorial is marked complete, because opening this window would otherwise
        // move that tutorial on.
        Dordevel.SavePrefs.SetInt("PremiumTutorial_complete", 1);
        ScreenController.Show<PremiumShopWindow>();
        var shop = Launch.Find<PremiumShopWindow>();
        var shown = shop.GetComponentsInChildren<PremiumShopItemField>().Length;
        // Only the packs not paid by video are listed.
        Assert.Equal(ShopWindowPurchasesList.GetPurchases(ShopWindowPurchases.PurchaseType.PremiumAccaunt).Count(p => !p.AdVideo), shown);
        // Each pack shows its name and description line as texts, not as their keys.
        foreach (var item in shop.GetComponentsInChildren<PremiumShopItemField>())
        {
            Assert.DoesNotContain("PREMIUMACCAUNT", Launch.Text(item, "nameText"));
            // Single requires exactly one active description text per pack.
            Assert.DoesNotContain("PREMIUMACCAUNT", Launch.Field<UnityEngine.UI.Text[]>(item, "descriptionText").Single(t => t.gameObject.activeSelf).text);
        }
        shop.Buy(Pack(ShopWindowPurchases.PurchaseType.PremiumAccaunt, false).ID);
        Assert.False(StaticData.IsPremium);
    }

    [Fact]
    public void TheTankShopSellsATankOnlyToAPlayerWhoMeetsItsPriceAndRequirement()
    {
        Launch.Hangar();
        // The player is set to tank 0 at level 2, which the price and requirement checks below
        // depend on.
        StaticData.PlayerParams.TankID = 0;
        StaticData.PlayerParams.Level = 2;
        Launch.Find<HungarBottomBar>().Garage();
        var shop = Launch.Find<TankShopWindow>();
        var list = shop.ElementsParent.GetComponentsInChildren<TankShopListElement>();
        // The list is ordered by tank class: three of class 0, two each of classes 1 and 2, and
        // one of class 3.
        Assert.Equal(new[] { 0, 0, 0, 1, 1, 2, 2, 3 }, list.Select(e => e.TankParams.Class));

        var hornet = list.First(e => e.TankParams.ID == 1);
        hornet.Click();
        Assert.Equal(Localizator.s("tank_1"), shop.TankInfo.Name.text);
        Assert.True(shop.TankInfo.BuyButton.activeSelf);
        // Without enough money the buy fails, the tank is not added to BoughtTanks and the
        // no_money popup is shown.
        shop.TankInfo.Buy();
        Assert.DoesNotContain(1, StaticData.BoughtTanks);
        Assert.Equal(Localizator.s("no_money"), PopupWindow.ShownTitle);

        PlayerInfo.Set(PlayerInfo.Param.Money, 100000);
        shop.TankInfo.Buy();
        // With 100000 the tank's price is taken, its id is saved under "BoughtTanks", and it
        // becomes the player's tank.
        Assert.Equal(100000 - hornet.TankParams.Price.Value, PlayerInfo.Get(PlayerInfo.Param.Money));
        Assert.Contains(1, Dordevel.SavePrefs.Get("BoughtTanks", new List<int>(), true));
        Assert.Equal(1, StaticData.PlayerParams.TankID);
        Launch.Frames(30);
        Assert.True(shop.BoughtPopup.gameObject.activeSelf);

        list.First(e => e.TankParams.ID == 4).Click();
        // At player level 2 tank 4's requirement is not met, so the lock shows in place of the buy
        // button and price.
        Assert.False(shop.TankInfo.BuyButton.activeSelf);
        Assert.True(shop.TankInfo.LockIcon.gameObject.activeSelf);
        Assert.False(shop.TankInfo.BuyPrice.gameObject.activeInHierarchy);

        list.First(e => e.TankParams.ID == 7).Click();
        // Tank 7 is equipped here without being bought in this test.
        shop.TankInfo.Equip();
        Assert.Equal(7, StaticData.PlayerParams.TankID);
    }

    [Fact]
    public void CamouflagesAreBoughtEquippedAndPutOnTheTankWhenTheWindowCloses()
    {
        // The id is kept so that the relaunch at the end loads the same save.
        var player = Launch.NewPlayerId();
        Launch.Hangar(playerId: player);
        PlayerInfo.Set(PlayerInfo.Param.Money, 5000);
        Launch.Find<HungarBottomBar>().Camouflages();
        var window = Launch.Find<CamouflagesShopWindow>();
        var elements = window.GetComponentsInChildren<CamouflagesShopElement>();
        Assert.Equal(CamouflageList.Camouflages.Count, elements.Length);
        var second = elements.First(e => e.Item.ID == 2);
        // Clicking a camouflage that is not yet bought buys it and equips it at once. Slot 0 of
        // the tank's equipment holds the camouflage, and its id is added to the saved
        // "BoughtCamouflages".
        second.Click();
        Assert.Equal(5000 - CamouflageList.Camouflages[2].Price.Value, PlayerInfo.Get(PlayerInfo.Param.Money));
        Assert.Equal(2, StaticData.TanksEquipment[StaticData.PlayerParams.TankID][0]);
        Assert.Contains(2, Dordevel.SavePrefs.Get("BoughtCamouflages", new List<int>(), true));
        // The camouflage is put on the shown tank's material only when the window closes, so the
        // texture is checked after Back and 30 frames.
        Launch.Find<HungarTopBar>().Back();
        Launch.Frames(30);
        var material = Launch.Field<Material>(TankShopWindow.CurrentTank, "currentMaterial");
        Assert.Equal(CamouflageList.Camouflages[2].Texture, material.GetTexture("_CamoTex"));

        window.Show(CamouflagesShopWindow.PlaceType.Decal);
        ScreenController.Show<CamouflagesShopWindow>();
        // The window is opened again on its decal place, and slot 1 of the tank's equipment holds
        // the decal.
        window.Show(CamouflagesShopWindow.PlaceType.Decal);
        window.GetComponentsInChildren<CamouflagesShopElement>().First(e => e.Item.ID == 1).Click();
        Assert.Equal(1, StaticData.TanksEquipment[StaticData.PlayerParams.TankID][1]);

        // The next launch's boot reads the equipped camouflage and decal back from the save.
        var equipped = StaticData.PlayerParams.EquipedCards.ToList();
        Launch.Fresh(player, keepData: true);
        EngineLoop.LoadScene("Load");
        Assert.True(EngineLoop.RunUntil(() => StaticData.PlayerParams != null, 30));
        Assert.Equal(equipped, StaticData.PlayerParams.EquipedCards);
    }

    [Fact]
    public void AnUpgradeIsBoughtDeliveredInTimeAndInstalled()
    {
        Launch.Hangar();
        PlayerInfo.Set(PlayerInfo.Param.Money, 10000);
        Launch.Find<HungarBottomBar>().Techno();
        var window = Launch.Find<TechnoWindow>();
        // The first Gun technology is the one the Gun row buys.
        var gun = TechnologiesList.Instance.Technologies.First(t => t.TechnoType == Technology.Type.Gun);
        var tank = TankParamsList.GetTank(StaticData.PlayerParams.TankID);
        // Buying charges the first upgrade price and starts a delivery whose Key is the
        // technology's id.
        window.GetRow(Technology.Type.Gun).Buy();
        Assert.Equal(10000 - tank.UpgradePrices[0].Value, PlayerInfo.Get(PlayerInfo.Param.Money));
        Assert.Equal(gun.ID, StaticData.TechnologyDelivery.Key);

        // While a delivery is running, a second buy takes no money.
        window.GetRow(Technology.Type.Armor).Buy();
        Assert.Equal(10000 - tank.UpgradePrices[0].Value, PlayerInfo.Get(PlayerInfo.Param.Money));

        Assert.False(TechnoWindow.CheckDelivery());
        // Value holds ticks. Taking the upgrade time plus one second off it makes the delivery
        // due: for an upgrade time of 60 that is 61 seconds, or 610,000,000 ticks.
        StaticData.TechnologyDelivery.Value -= TimeSpan.FromSeconds(tank.UpgradeTimes[0] + 1).Ticks;
        StaticData.Save();
        Launch.Fresh(GameCenterManager.PlayerID, keepData: true);
        // The save is written before the relaunch, so the boot sees the delivery as due, clears it
        // and lists one delivered technology.
        EngineLoop.LoadScene("Load");
        Assert.True(EngineLoop.RunUntil(() => Launch.Find<HungarTopBar>()?.gameObject.activeInHierarchy == true, 30));
        Assert.Null(StaticData.TechnologyDelivery);
        Assert.Single(StaticData.TechnologiesDelivered);

        Launch.Find<HungarBottomBar>().Techno();
        // Equip installs the delivered upgrade as level 1 on the current tank.
        Launch.Find<TechnoWindow>().GetRow(Technology.Type.Gun).Equip();
        Assert.Equal(1, StaticData.Technologies[StaticData.PlayerParams.TankID][gun.ID]);
        Launch.Frames(30);
        Assert.True(Launch.Find<TechnoWindow>().EquipedPopup.gameObject.activeSelf);
    }

    [Fact]
    public void ArriveNowPaysCrystalsAndTheLastLevelAndTheRequirementLock()
    {
        Launch.Hangar();
        PlayerInfo.Set(PlayerInfo.Param.Money, 10000);
        PlayerInfo.Set(PlayerInfo.Param.PremiumMoney, 100);
        Launch.Find<HungarBottomBar>().Techno();
        var row = Launch.Find<TechnoWindow>().GetRow(Technology.Type.Engine);
        var engine = TechnologiesList.Instance.Technologies.First(t => t.TechnoType == Technology.Type.Engine);
        row.Buy();
        // ArriveNow pays in crystals, skips the wait, installs level 1 at once and clears the
        // delivery.
        row.ArriveNow();
        Assert.True(PlayerInfo.Get(PlayerInfo.Param.PremiumMoney) < 100);
        Assert.Equal(1, StaticData.Technologies[StaticData.PlayerParams.TankID][engine.ID]);
        Assert.Null(StaticData.TechnologyDelivery);

        // Level 2 of the engine asks for player level 2.
        row.Show(engine, TankParamsList.GetTank(StaticData.PlayerParams.TankID), Launch.Find<TechnoWindow>());
        // The lock shows in place of the buy button because the player has not reached level 2.
        Assert.True(Launch.Field<GameObject>(row, "lockButton").activeSelf);
        Assert.False(Launch.Field<GameObject>(row, "buyButton").activeSelf);
        // Opening the locked row previews level 2 as a green star; once it is reached, the star shows untinted.
        row.Expand(true);
        row.Expand(false);
        StaticData.Technologies[StaticData.PlayerParams.TankID][engine.ID] = 2;
        row.Show(engine, TankParamsList.GetTank(StaticData.PlayerParams.TankID), Launch.Find<TechnoWindow>());
        // Index 1 of the "Upper" star images is level 2, which shows white once that level is
        // installed.
        Assert.Equal(Color.white, Launch.Field<TechnoInfoStars>(row, "stars").GetComponentsInChildren<UnityEngine.UI.Image>(true).Where(i => i.name == "Upper").ElementAt(1).color);

        // The last level is Levels.Length, which hides the buy button and shows MaxLevel in upper
        // case.
        StaticData.Technologies[StaticData.PlayerParams.TankID][engine.ID] = engine.TankClass[0].Levels.Length;
        row.Show(engine, TankParamsList.GetTank(StaticData.PlayerParams.TankID), Launch.Find<TechnoWindow>());
        Assert.False(Launch.Field<GameObject>(row, "buyButton").activeSelf);
        Assert.Equal(Localizator.s("MaxLevel").ToUpper(), Launch.Text(row, "lockText"));
    }

    [Fact]
    public void TheFuelWindowShowsTheNextUnitAndRefillsByVideoOrCrystals()
    {
        Launch.Hangar();
        PlayerInfo.Set(PlayerInfo.Param.Fuel, 5);
        ScreenController.Show<FuelInfoWindow>();
        Launch.Frames(20);
        var fuel = Launch.Find<FuelInfoWindow>();
        // 5 of 12 units gives a fill of about 0.417.
        Assert.Equal(5 / 12f, fuel.CurrentFill.fillAmount, 3);
        // The timer for the next unit reads 10:00 or just under it, from 09:50 up.
        Assert.Matches(@"^(09:5\d|10:00)$", fuel.TimerText.text);
        // The video adds 4 units, taking fuel from 5 to 9.
        fuel.ShowAd();
        Assert.Equal(9, PlayerInfo.Get(PlayerInfo.Param.Fuel));

        ScreenController.Show<FuelInfoWindow>();
        PlayerInfo.Set(PlayerInfo.Param.PremiumMoney, 2);
        fuel.BuyFuel();
        // Two crystals are not enough, so the refill is refused with the no_gold popup.
        Assert.Equal(Localizator.s("no_gold"), PopupWindow.ShownTitle);
        PlayerInfo.Set(PlayerInfo.Param.PremiumMoney, 10);
        fuel.BuyFuel();
        // With 10 crystals the tank is filled to 12, and 7 crystals are left, so this refill cost
        // 3.
        Assert.Equal((12f, 7f), (PlayerInfo.Get(PlayerInfo.Param.Fuel), PlayerInfo.Get(PlayerInfo.Param.PremiumMoney)));
    }
}

/// <summary>The rules of a tank's live stats.</summary>
public class TankParamsManagerTests
{
    [Fact]
    public void StatsAreTheBaseWithTheInstalledLevelAndTheCoefficientAndTimedBonuses()
    {
        // The live stats are checked from data alone, with no battle loaded.
        Launch.Fresh();
        var tank = TankParamsList.GetTank(0);
        var gun = TechnologiesList.Instance.Technologies.First(t => t.TechnoType == Technology.Type.Gun);
        float baseDamage = tank.Params.First(p => p.Type == TankStat.StatType.Damage).Value;
        // Levels[1] is level 2, because the level lists start at level 1.
        float levelTwo = gun.TankClass[tank.Class].Levels[1].TankStats[0].Value;
        var technologies = new int[TechnologiesList.Instance.Technologies.Length];
        technologies[gun.ID] = 2;

        var manager = new TankParamsManager(0, technologies);
        // The damage is the tank's base plus the stat of the installed level, so level 2 adds
        // levelTwo.
        Assert.Equal(baseDamage + levelTwo, manager.GetValue(TankStat.StatType.Damage), 4);

        // A level above the table, such as 99, falls back to the last level's stat.
        technologies[gun.ID] = 99;
        float lastLevel = gun.TankClass[tank.Class].Levels.Last().TankStats[0].Value;
        Assert.Equal(baseDamage + lastLevel, new TankParamsManager(0, technologies).GetValue(TankStat.StatType.Damage), 4);

        manager.SetAdditionCoef(TankStat.StatType.Damage, 1.5f);
        // The coefficient multiplies the sum of the base and the level: (base + levelTwo) × 1.5.
        Assert.Equal((baseDamage + levelTwo) * 1.5f, manager.GetBonus(TankStat.StatType.Damage), 4);
        manager.AddBonus(TankStat.StatType.Damage, 0.5f, 1);
        // A timed bonus is added before the coefficient: (base + levelTwo + 0.5) × 1.5.
        Assert.Equal((baseDamage + levelTwo + 0.5f) * 1.5f, manager.GetValue(TankStat.StatType.Damage), 4);
        // The 70 frames outlast the bonus's duration of 1, after which only the coefficient
        // applies.
        Launch.Frames(70);
        Assert.Equal((baseDamage + levelTwo) * 1.5f, manager.GetValue(TankStat.StatType.Damage), 4);

        float mobility = tank.Params.First(p => p.Type == TankStat.StatType.Mobility).Value;
        // Acceleration is 80 times the tank's Mobility stat.
        Assert.Equal(80 * mobility, manager.GetValue(TankParamsManager.TankPhysicalParam.Acceleration), 3);
    }
}

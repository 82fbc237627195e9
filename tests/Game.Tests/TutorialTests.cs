/*
 * Plays the hangar tutorial from the steps the game starts it at: step 7 after the polygon, step
 * 12 before the gift tank, step 14 for upgrades, and step 21 for premium. A test starts the hangar
 * at a saved step, either through Launch.Hangar or by writing the save before loading. It then
 * moves on by tapping the shared tutorial message and pressing the buttons each step unlocks. It
 * asserts the Step, the message texts, whether buttons can be pressed, and the keys the tutorial
 * saves.
 */
using Dordevel;
using Dordevel.UI;
using UnityEngine;

/// <summary>The hangar tutorial, from each step where the game starts it.</summary>
public class HangarTutorialTests
{
    /// <summary>
    /// All tutorial steps show their text through this one message in the hangar's tutorial
    /// container.
    /// </summary>
    static TutorialMessage Message => Launch.Find<HungarTutorialContainer>().TutorialMessage;

    /// <summary>
    /// Hiding the message is a tap, and 30 frames let the tutorial move to its next step.
    /// </summary>
    static void Tap(TutorialMessage message)
    {
        message.Hide();
        Launch.Frames(30);
    }

    [Fact]
    public void AfterThePolygonTheTutorialLeadsToTheBattlesAndEndsWithTheGiftTank()
    {
        Launch.Hangar(step: 7);
        var tutorial = Launch.Find<HungarTutorial>();
        Assert.Equal(7, tutorial.Step);
        Assert.Equal(Localizator.s("HungarTutorial_message2"), Message.Message.text);
        // At step 7 the fight button stays locked until the message is tapped.
        Assert.False(tutorial.FightButton.interactable);
        Tap(Message);
        Assert.Equal(8, tutorial.Step);
        Assert.True(tutorial.FightButton.interactable);
        Launch.Find<HungarBottomBar>().Fight();
        Launch.Find<MissionChooseWindow>().Choose(0);
        // Choosing mission 0 moves the tutorial to 9 and loads that mission's level.
        Assert.Equal(9, tutorial.Step);
        Assert.True(EngineLoop.RunUntil(() => EngineLoop.ActiveScene == MissionData.Missions[0].LevelName, 20));

        Launch.Hangar(step: 12);
        tutorial = Launch.Find<HungarTutorial>();
        Assert.Equal(Localizator.s("HungarTutorial_message6"), Message.Message.text);
        Tap(Message);
        // Tapping the last message saves 13, ends the tutorial, makes tank 7 the player's tank and
        // shows the gift tank panel.
        Assert.Equal(13, SavePrefs.GetInt("HungarTutorial"));
        Assert.False(HungarTutorial.isActive);
        Assert.Equal(7, StaticData.PlayerParams.TankID);
        Assert.True(Launch.Find<HungarTutorialContainer>().TutorialGetTank.gameObject.activeSelf);
    }

    [Fact]
    public void TheUpgradeTutorialGivesItsGiftsAndEndsWithTheInstalledUpgrade()
    {
        Launch.Hangar();
        var tutorial = Launch.Find<HungarTutorial>();
        float money = PlayerInfo.Get(PlayerInfo.Param.Money);
        // Nothing in this version starts these steps; they are started as the tutorial's own Init starts a step.
        tutorial.Active = true;
        tutorial.Step = 14;
        Assert.False(tutorial.TechnoButton.interactable);
        Tap(Message);
        Assert.Equal(15, tutorial.Step);
        Assert.True(tutorial.TechnoButton.interactable);
        Launch.Find<HungarBottomBar>().Techno();
        Launch.Frames(2);
        Assert.Equal(16, tutorial.Step);
        // Opening the upgrade window at step 15 moves the tutorial to 16 and grants 1000 money.
        Assert.Equal(money + 1000, PlayerInfo.Get(PlayerInfo.Param.Money));

        var tower = TechnologiesList.Instance.Technologies.First(t => t.TechnoType == Technology.Type.Tower);
        var row = Launch.Find<TechnoWindow>().GetRow(Technology.Type.Tower);
        row.Buy();
        Launch.Frames(2);
        Assert.Equal(17, tutorial.Step);
        Launch.Frames(40);
        // Forty frames after the buy, the next message is shown.
        Assert.Equal(Localizator.s("TechnoWindowTutorial_message2"), Message.Message.text);
        // Arriving at once installs the tower and moves the tutorial to 20, which saves the
        // upgrade tutorial as complete and unlocks the fight button again.
        row.ArriveNow();
        Launch.Frames(2);
        Assert.Equal(1, StaticData.Technologies[StaticData.PlayerParams.TankID][tower.ID]);
        Assert.Equal(20, tutorial.Step);
        Assert.True(SavePrefs.HasKey("TechnoWindowTutorial_complete"));
        Assert.True(tutorial.FightButton.interactable);
    }

    [Fact]
    public void ThePremiumTutorialStartsAtLevelSevenAndEndsWithFreePremium()
    {
        var player = Launch.NewPlayerId();
        Launch.Fresh(player);
        // A finished hangar tutorial (13) and a level 7 player are saved before loading, so the
        // boot starts the premium tutorial at 21.
        SavePrefs.SetInt("HungarTutorial", 13);
        SavePrefs.SetString("PlayerParams_str", JsonUtility.ToJson(new PlayerParams { Name = "Veteran", Region = "us", Level = 7 }), true);
        EngineLoop.LoadScene("Load");
        Assert.True(EngineLoop.RunUntil(() => Launch.Find<HungarTopBar>()?.gameObject.activeInHierarchy == true, 30));
        Launch.Frames(60);

        var tutorial = Launch.Find<HungarTutorial>();
        Assert.Equal(21, tutorial.Step);
        Assert.Equal(Localizator.s("PremiumTutorial_message0"), Message.Message.text);
        Tap(Message);
        Assert.Equal(22, tutorial.Step);
        // Opening the premium shop moves the tutorial from 22 to 23.
        ScreenController.Show<PremiumShopWindow>();
        Launch.Frames(30);
        Assert.Equal(23, tutorial.Step);
        Tap(Message);
        Assert.Equal(24, tutorial.Step);
        var free = ShopWindowPurchasesList.GetPurchases(ShopWindowPurchases.PurchaseType.PremiumAccaunt).First(p => p.AdVideo);
        // The pack paid by video grants premium at once and moves the tutorial to 25.
        Launch.Find<PremiumShopWindow>().Buy(free.ID);
        Launch.Frames(2);
        Assert.True(StaticData.IsPremium);
        Assert.Equal(25, tutorial.Step);
        Tap(Message);
        Assert.True(SavePrefs.HasKey("PremiumTutorial_complete"));
        Assert.False(HungarTutorial.isActive);
    }
}

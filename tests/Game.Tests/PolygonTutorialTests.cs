/*
 * Drives the game through its engine loop: each test boots or resets it, advances frames or waits
 * on a condition with EngineLoop.RunUntil, then asserts on static game state such as tutorial
 * flags, steps and saved prefs. The first test plays the polygon tutorial from a first launch. It
 * drives and then places the player's tank on the waypoints and hits the targets, so the
 * tutorial's own checks advance its Step until the hangar opens at hangar tutorial step 7. The
 * second class builds single level parts as roots and checks the level 0 arrows and the level
 * timer without a full game.
 */
using UnityEngine;

/// <summary>The polygon tutorial that a first launch plays before the hangar.</summary>
public class PolygonTutorialTests
{
    [Fact]
    public void TheFirstLaunchPlaysThePolygonTutorialAndGoesOnToTheHangar()
    {
        // A new player id gives a boot with no saved progress, which is what makes this a first
        // launch.
        Assert.True(Launch.Boot(Launch.NewPlayerId()));
        Assert.True(EngineLoop.RunUntil(() => PolygonTutorial.isActive && GameController.isGame, 30));
        var tutorial = PolygonTutorial.instantiate;
        var player = WorldController.PlayerMachine;

        // The control message, then the three waypoints: the stick drives the player's tank to the first.
        Launch.Field<TutorialMessage>(tutorial, "BaseControlMessage").Hide();
        WorldController.FightUi.MoveControl.Direction = new Vector2(0, 1);
        // Forward stick input (0, 1) is held until the tank reaches the first waypoint and the
        // step becomes 2.
        Assert.True(EngineLoop.RunUntil(() => tutorial.Step == 2, 20, 0));
        // The stick is zeroed so the tank stops driving; the next waypoints are reached by placing
        // the tank on them.
        WorldController.FightUi.MoveControl.Direction = Vector2.zero;
        foreach (var point in new[] { tutorial.SecondWaypoint, tutorial.ThirdWaypoint })
        {
            player.transform.position = point.transform.position;
            // Ten frames on each waypoint give the tutorial time to see the tank there before it
            // is moved on.
            Launch.Frames(10);
        }
        Assert.True(EngineLoop.RunUntil(() => tutorial.Step == 5, 10, 0));

        // The two static tanks, which come out for this step.
        Assert.All(new[] { tutorial.TargetDuelist0, tutorial.TargetDuelist1 }, t => Assert.True(t.gameObject.activeInHierarchy));
        foreach (var target in new[] { tutorial.TargetDuelist0, tutorial.TargetDuelist1 })
            target.MapActiveObject.Hit(10000, target.transform.position, Vector3.forward, player, Weapon.WeaponType.Machingun);
        Assert.True(EngineLoop.RunUntil(() => tutorial.Step == 6, 10, 0));
        Assert.Contains("binoculars", tutorial.NotePanel.Message.text);

        // The binocular kills: a kill without the zoom does not count.
        Assert.True(EngineLoop.RunUntil(() => tutorial.TargetDuelist0.MapActiveObject.isActive, 10, 0));
        // This hit omits the trailing zoom flag, so the target is expected to come back as though
        // it had not been killed.
        tutorial.TargetDuelist0.MapActiveObject.Hit(10000, Vector3.zero, Vector3.forward, player, Weapon.WeaponType.Machingun);
        Assert.True(EngineLoop.RunUntil(() => tutorial.TargetDuelist0.MapActiveObject.isActive, 10, 0));
        foreach (var target in new[] { tutorial.TargetDuelist0, tutorial.TargetDuelist1 })
            target.MapActiveObject.Hit(10000, Vector3.zero, Vector3.forward, player, Weapon.WeaponType.Machingun, true);
        // The tutorial object may be destroyed as it ends, so a null reference also counts as
        // done.
        Assert.True(EngineLoop.RunUntil(() => tutorial == null || tutorial.Step == 7, 10, 0));
        Assert.True(EngineLoop.RunUntil(() => EngineLoop.ActiveScene == "Hungar", 30));
        Assert.Equal(7, HungarTutorial.GetStep());
    }
}

/// <summary>The level parts that a map carries: the level 0 guide arrows and the level timer.</summary>
public class LevelPartsTests
{
    [Fact]
    public void TheLevel0ArrowsShowUntilStep1CompletesIt()
    {
        Launch.Fresh();
        Dordevel.SavePrefs.Init();
        var tutorial = Views.MakeRoot<Level0Tutorial>();
        // The arrows are assigned before Init so that Init has them to show.
        tutorial.Arrows = new[] { new GameObject("Arrow") };
        tutorial.Active = true;
        tutorial.Init();
        Assert.True(Level0Tutorial.isActive);
        Assert.True(tutorial.Arrows[0].activeSelf);
        // Only the Step setter runs here, and it hides the arrows, clears isActive and saves 1
        // under "Level0Tutorial".
        tutorial.Step = 1;
        Assert.False(tutorial.Arrows[0].activeSelf);
        Assert.False(Level0Tutorial.isActive);
        Assert.Equal(1, Dordevel.SavePrefs.GetInt("Level0Tutorial", 0, false));
    }

    [Fact]
    public void TheLevelTimerCountsDownAndCallsBackAtZero()
    {
        Launch.Fresh();
        var timer = Views.MakeRoot<LevelTimer>();
        bool ended = false;
        // 61 seconds is 1 minute and 1 second, so the minutes text reads "1" once the timer has
        // drawn.
        timer.StartTimer(61, () => ended = true);
        Launch.Frames(2);
        Assert.Equal("1", timer.Minutes.text);
        // The limit of 70 is above the 61 seconds the countdown needs before the callback sets
        // ended.
        Assert.True(EngineLoop.RunUntil(() => ended, 70, 0));
        Assert.Equal("0", timer.Seconds.text);
    }
}

using Dordevel.UI;
using UnityEngine;

/// <summary>The battle world: the start, driving, firing, kills, pickups, bots and the end.</summary>
public class BattleTests
{
    /// <summary>Starts a deathmatch from the hangar, as the Fight button and the mission card do, and runs until it plays.</summary>
    public static WorldController Battle(int mission = 0, int step = 13)
    {
        Launch.Hangar(step: step);
        Launch.Find<HungarBottomBar>().Fight();
        Launch.Find<MissionChooseWindow>().Choose(mission);
        Assert.True(EngineLoop.RunUntil(() => GameController.isGame && Launch.Find<WorldController>() != null, 30));
        // The "waiting for players" screen runs on unscaled time, then the battle starts.
        Assert.True(EngineLoop.RunUntil(() => Time.timeScale > 0, 30, 0));
        return Launch.Find<WorldController>();
    }

    [Fact]
    public void ADeathmatchStartsWithTheTanksAtTheirSpawnPointsAndTheTimerRunning()
    {
        var world = Battle();
        Assert.Equal(MissionData.Missions[0].LevelName, EngineLoop.ActiveScene);
        Assert.Equal((int)MissionData.Missions[0].Value - 1, WorldController.TankDuelistList.Count);
        var spawns = world.GetComponent<DuelRespController>().RespPoints.waypoints.Select(p => p.position).ToList();
        Assert.Contains(spawns, p => (p - WorldController.PlayerMachine.position).magnitude < 1);
        foreach (var bot in WorldController.TankDuelistMapActiveList)
            Assert.Contains(spawns, p => (p - bot.position).magnitude < 10);
        var top = Launch.Find<TopPanel>();
        float left = top.TimeLeft;
        Launch.Frames(120);
        Assert.True(top.TimeLeft < left);
    }
}

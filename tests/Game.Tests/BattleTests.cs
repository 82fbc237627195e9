/*
 * Tests that drive a deathmatch through the real game loop. Battle opens the hangar, presses
 * Fight, picks a mission and waits until the match runs. Each test then places tanks, fires or
 * steers through the HUD, advances frames with Launch.Frames and checks health, statistics, money
 * and windows. The tests share static state: the WorldController player and bot lists, PlayerInfo,
 * PlayerStatsCounter and GameController.GameStatsCounter. So Battle must come before CalmBots,
 * Player or Hud are read. Some tests call Battle again with another tank, which starts a fresh
 * match in the same test.
 */
using Dordevel.UI;
using UnityEngine;

/// <summary>The battle world: the start, driving, firing, kills, pickups, bots and the end.</summary>
public class BattleTests
{
    /// <summary>Starts a deathmatch from the hangar, as the Fight button and the mission card do, and runs until it plays.</summary>
    public static WorldController Battle(int mission = 0, int step = 13, int tank = -1)
    {
        // The hangar has to be up first, because Fight and Choose are pressed on its windows.
        Launch.Hangar(step: step);
        // A tank of -1 keeps the player's current tank. Otherwise the tank is marked bought and
        // chosen before Fight, so the match starts with it.
        if (tank >= 0)
        {
            StaticData.BoughtTanks.Add(tank);
            StaticData.PlayerParams.TankID = tank;
        }
        Launch.Find<HungarBottomBar>().Fight();
        Launch.Find<MissionChooseWindow>().Choose(mission);
        // The first wait needs both the game flag and the battle's WorldController. The second
        // wait is needed because the time scale only rises above zero once the match itself
        // starts.
        Assert.True(EngineLoop.RunUntil(() => GameController.isGame && Launch.Find<WorldController>() != null, 30));
        // The "waiting for players" screen runs on unscaled time, then the battle starts.
        Assert.True(EngineLoop.RunUntil(() => Time.timeScale > 0, 30, 0));
        // The same WorldController is also reached through its static members, which the other
        // tests use directly.
        return Launch.Find<WorldController>();
    }

    [Fact]
    public void ADeathmatchStartsWithTheTanksAtTheirSpawnPointsAndTheTimerRunning()
    {
        var world = Battle();
        Assert.Equal(MissionData.Missions[0].LevelName, EngineLoop.ActiveScene);
        // A mission's Value counts every tank in the match, the player included, so the bot list
        // holds one fewer. For example, a Value of 4 gives 3 bots.
        Assert.Equal((int)MissionData.Missions[0].Value - 1, WorldController.TankDuelistList.Count);
        var spawns = world.GetComponent<DuelRespController>().RespPoints.waypoints.Select(p => p.position).ToList();
        // The player must stand within 1 unit of some spawn point. Each bot gets a looser bound of
        // 10 units.
        Assert.Contains(spawns, p => (p - WorldController.PlayerMachine.position).magnitude < 1);
        foreach (var bot in WorldController.TankDuelistMapActiveList)
            Assert.Contains(spawns, p => (p - bot.position).magnitude < 10);
        var top = Launch.Find<TopPanel>();
        // The timer must count down: after 120 frames, TimeLeft is smaller than this reading.
        float left = top.TimeLeft;
        Launch.Frames(120);
        Assert.True(top.TimeLeft < left);
    }
}

/// <summary>Playing the battle: driving, firing, kills, death, borders, pickups, bots, recovery, the camera and the end.</summary>
public class BattlePlayTests
{
    /// <summary>
    /// The cast assumes the player's machine is a TankController, and it throws if it is not.
    /// </summary>
    static TankController Player => (TankController)WorldController.PlayerMachine;
    static FightUI.FightUI Hud => WorldController.FightUi;

    /// <summary>Keeps the bots still and harmless, so that a test sees only what it does.</summary>
    public static void CalmBots()
    {
        // Locking every bot's mind on "Stay" keeps them from driving or firing, so the only damage
        // and movement come from the test.
        foreach (var bot in WorldController.TankDuelistList) bot.LockMind("Stay", true);
    }

    [Fact]
    public void TheStickDrivesAndTurnsThePlayerTank()
    {
        BattleTests.Battle();
        CalmBots();
        var start = Player.position;
        var forward = Player.transform.forward;
        // Full stick forward for 60 frames. The move is projected on the starting forward, so only
        // forward progress of more than 1 unit passes.
        Hud.MoveControl.Direction = new Vector2(0, 1);
        Launch.Frames(60);
        Assert.True(Vector3.Dot(Player.position - start, forward) > 1);
        var heading = Player.transform.eulerAngles.y;
        // Full stick right. DeltaAngle wraps around, so a turn from 359° to 4° counts as 5°, not
        // 355°.
        Hud.MoveControl.Direction = new Vector2(1, 0);
        Launch.Frames(60);
        Assert.True(Mathf.Abs(Mathf.DeltaAngle(heading, Player.transform.eulerAngles.y)) > 5);
    }

    [Fact]
    public void TheGunsFireReloadAndTheirBulletsHurtTheEnemyUnderItsArmour()
    {
        BattleTests.Battle();
        CalmBots();
        var enemy = EnemyAhead(20);
        var weapons = Player.GetComponent<WeaponController>();
        // Auto-targeting over a range of 300 must choose the enemy just placed 20 units ahead.
        Assert.Equal(enemy, AutoTargetController.GetTarget(Player.TargettingTransform, WorldController.PlayerTargets, 300, Player));

        float health = enemy.health;
        // The first special shot fires and starts a reload. A second call during the reload
        // returns false and fires nothing.
        Assert.True(weapons.ShotSpecial());
        Assert.True(weapons.ShotDelay(Weapon.WeaponPlace.SpecialGun) > 0);
        Assert.False(weapons.ShotSpecial());
        // 20 frames give the shell time to reach the enemy.
        Launch.Frames(20);
        Assert.True(enemy.health < health);
        // The expected hit is the main gun's base damage times the tank's damage bonus. Health is
        // a fraction of MaxHealth, so it drops by damage / MaxHealth. For example, 50 damage on a
        // MaxHealth of 500 takes health from 1 to 0.9. The result is compared to 3 decimals.
        var damage = WeaponList.Items[Weapon.WeaponType.Maingun].BaseDamage * new TankParamsManager(Player.PlayerParams.TankID, StaticData.Technologies[Player.PlayerParams.TankID]).GetBonus(TankStat.StatType.Damage);
        Assert.Equal(health - damage / enemy.MaxHealth, enemy.health, 3);

        // For the machine gun, only its own reload delay is checked.
        weapons.ShotMachinegun();
        Assert.True(weapons.ShotDelay(Weapon.WeaponPlace.Machinegun) > 0);
    }

    [Fact]
    public void AKillCountsRewardsAndTheBotRespawns()
    {
        BattleTests.Battle();
        CalmBots();
        var enemy = WorldController.TankDuelistMapActiveList[0];
        float money = PlayerInfo.Get(PlayerInfo.Param.Money);
        float kills = PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.DeathMatchKill);
        // The baseline leaves out this match's gain. Adding the match's gain back must then give
        // the stat exactly, so the kill's reward is counted once.
        float moneyGain = PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.MoneyGain) - GameController.GameStatsCounter.GetStats(GameStatsCounter.StatType.MoneyGain);
        // Damage far above any health kills in one hit. The Ram weapon type is why a RamKill medal
        // is expected.
        enemy.Hit(100000, enemy.center, Vector3.forward, Player, Weapon.WeaponType.Ram);
        Assert.False(enemy.isActive);
        Assert.Equal(1, DeathmatchStatistics.GetValue(Player, DeathmatchStatistics.StatParamType.Kill));
        Assert.Equal(1, DeathmatchStatistics.GetValue(enemy, DeathmatchStatistics.StatParamType.Death));
        Assert.Equal(kills + 1, PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.DeathMatchKill));
        Assert.Equal(1, FightMedals.GetMedalsCounter()[FightMedals.MedalType.RamKill]);
        Assert.True(PlayerInfo.Get(PlayerInfo.Param.Money) > money);
        // The kill's money reward counts once in the player's money gain.
        Assert.Equal(moneyGain + GameController.GameStatsCounter.GetStats(GameStatsCounter.StatType.MoneyGain), PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.MoneyGain), 1);
        Assert.Equal(1, GameController.GameStatsCounter.GetStats(GameStatsCounter.StatType.DuelTanksDestroyed));
        var log = Launch.Find<FightUI.BattleLog>().GetComponentsInChildren<BattleLogField>();
        // The log row names the killer on the left and the victim on the right.
        Assert.Contains(log, f => Launch.Text(f, "LeftText") == Player.Name && Launch.Field<TextFieldSize>(f, "RightText").text == enemy.Name);

        // 720 frames, that is 12 seconds at the 60 frames per second the tests use. After that the
        // bot is back, with full health of 1.
        Launch.Frames(60 * 12);
        Assert.True(enemy.isActive);
        Assert.Equal(1f, enemy.health);
    }

    [Fact]
    public void ThePlayersDeathIsCountedAndThePlayerComesBack()
    {
        BattleTests.Battle();
        CalmBots();
        float deaths = PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.Death);
        // The killer is a bot, so the death comes from an enemy rather than from the world.
        Player.Hit(1000000, Player.center, Vector3.forward, WorldController.TankDuelistMapActiveList[0]);
        Assert.False(Player.isActive);
        Assert.Equal(deaths + 1, PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.Death));
        Assert.Equal(1, GameController.GameStatsCounter.GetStats(GameStatsCounter.StatType.Deaths));
        // The restore window comes after two seconds; a new player comes back there for free.
        var statistics = Launch.Find<DeathmatchStatistics>();
        // The wait for the statistics window runs like the start wait in Battle. The free restore
        // button is awaited only after the window is up.
        Assert.True(EngineLoop.RunUntil(() => statistics.gameObject.activeInHierarchy, 10, 0));
        Assert.True(EngineLoop.RunUntil(() => statistics.FreeRestoreButton.gameObject.activeSelf, 5, 0));
        Assert.DoesNotContain("DEADMESSAGE", Launch.Text(statistics, "HeadText"));
        // Restore brings the player back at once, without running any frames.
        statistics.Restore();
        Assert.True(Player.isActive);
    }

    [Fact]
    public void LeavingTheZoneWarnsAndThenDestroysTheTank()
    {
        BattleTests.Battle();
        CalmBots();
        var leave = Launch.Find<WorldBorder>();
        // The player is put at the center of the border's collider, inside the zone that triggers
        // the warning.
        Player.transform.position = leave.GetComponent<Collider>().bounds.center;
        Launch.Frames(5);
        Assert.True(Launch.Find<FightUI.WarningMessage>().gameObject.activeInHierarchy);
        // 660 more frames, 11 seconds, are run before the tank is destroyed.
        Launch.Frames(60 * 11);
        Assert.False(Player.isActive);
    }

    [Fact]
    public void AReturnBorderSteersTheTankBack()
    {
        BattleTests.Battle();
        CalmBots();
        // FindObjectsOfTypeAll also finds inactive borders. The first border of the Return type is
        // used.
        var border = Resources.FindObjectsOfTypeAll<WorldBorder>().First(b => b.Type == WorldBorder.BorderType.Return);
        Player.transform.position = border.GetComponent<Collider>().bounds.center - Vector3.up * 4;
        float distance = (Player.position - border.ReturnPoint).magnitude;
        // No stick input is given. Any approach of more than 1 unit to ReturnPoint within 360
        // frames comes from the border itself.
        Launch.Frames(360);
        Assert.True((Player.position - border.ReturnPoint).magnitude < distance - 1);
    }

    [Fact]
    public void DrivingOverAPickupCollectsIt()
    {
        BattleTests.Battle();
        CalmBots();
        float money = PlayerInfo.Get(PlayerInfo.Param.Money);
        // The pickup is spawned 1 unit above the player with a value of 50. It is collected within
        // 10 frames, which also removes it from ActiveItems.
        CollectableItemsController.Show(CollectableItem.CollectableType.Money, Player.position + Vector3.up, 50);
        Launch.Frames(10);
        Assert.Equal(money + 50, PlayerInfo.Get(PlayerInfo.Param.Money));
        Assert.Empty(CollectableItemsController.ActiveItems);
    }

    [Fact]
    public void BotsMoveFireAndKillsAreCounted()
    {
        // No CalmBots here: the bots are left free to drive and fight.
        BattleTests.Battle();
        var bots = WorldController.TankDuelistMapActiveList;
        // Start positions are stored in list order and matched back with IndexOf.
        var start = bots.Select(b => b.position).ToList();
        Launch.Frames(60 * 20);
        Assert.Contains(bots, b => (b.position - start[bots.IndexOf(b)]).magnitude > 3);
        // The first kill comes at random; the match plays on for up to a minute until one is counted.
        float Kills() => bots.Append(WorldController.PlayerMachine).Sum(b => DeathmatchStatistics.GetValue(b, DeathmatchStatistics.StatParamType.Kill));
        // Each turn of the loop runs 60 frames, for seconds 20 through 59. That is up to 40 more
        // seconds, so about a minute in all.
        for (int second = 20; second < 60 && Kills() == 0; second++) Launch.Frames(60);
        Assert.True(Kills() > 0);
    }

    [Fact]
    public void AStuckTankIsOfferedARecoveryForACrystal()
    {
        BattleTests.Battle();
        CalmBots();
        var recover = Hud.TankRecover;
        // The tank is moved 5 units to the side and made kinematic, so the stick cannot move it.
        // After 4 seconds of pushing, the recovery is offered.
        Player.transform.position += Vector3.right * 5;
        Player.GetComponent<Rigidbody>().isKinematic = true;
        Hud.MoveControl.Direction = new Vector2(0, 1);
        Launch.Frames(60 * 4);
        Assert.True(recover.isActive);
        float gold = PlayerInfo.Get(PlayerInfo.Param.PremiumMoney);
        recover.Recover();
        // The recovery costs exactly one premium unit.
        Assert.Equal(gold - 1, PlayerInfo.Get(PlayerInfo.Param.PremiumMoney));
    }

    [Fact]
    public void TheEndOfTheMatchShowsTheResult()
    {
        BattleTests.Battle();
        // GameOver ends the match at once. The result window only appears after frames have run.
        GameController.instance.GameOver();
        Assert.False(GameController.isGame);
        Launch.Frames(60);
        Assert.True(Launch.Find<DeathmatchStatistics>().gameObject.activeSelf);
    }

    /// <summary>Puts the first bot the given distance ahead of the player and turns the player's guns to it.</summary>
    static MapActiveObject EnemyAhead(float distance)
    {
        var enemy = WorldController.TankDuelistMapActiveList[0];
        // The bot is placed along the player's forward axis. Each gun is then aimed from its
        // FirePoint at the bot's center.
        enemy.transform.position = Player.position + Player.transform.forward * distance;
        foreach (var w in Player.GetComponent<WeaponController>().CurrentWeapons.Values)
            w.WeaponObject.RotatePoint.rotation = Quaternion.LookRotation(enemy.center - w.WeaponObject.FirePoint.position);
        // Two frames run before returning, so the caller fires after the move.
        Launch.Frames(2);
        return enemy;
    }

    [Fact]
    public void DamageDealtIsTheScoreOnTheScoreboard()
    {
        BattleTests.Battle();
        CalmBots();
        var enemy = EnemyAhead(20);
        // Another tank stands over the gun: the shell starts inside it and flies on to the enemy.
        var weapons = Player.GetComponent<WeaponController>();
        var other = WorldController.TankDuelistMapActiveList[1];
        // The other tank is shifted so that its center sits on the special gun's fire point.
        other.transform.position += weapons.CurrentWeapons[Weapon.WeaponPlace.SpecialGun].WeaponObject.FirePoint.position - other.center;
        weapons.ShotSpecial();
        Launch.Frames(20);
        // The health fraction is turned back into points. For example, health 0.9 with a MaxHealth
        // of 500 gives 50 dealt.
        float dealt = (1 - enemy.health) * enemy.MaxHealth;
        Assert.True(dealt > 0);
        Assert.Equal(dealt, DeathmatchStatistics.GetValue(Player, DeathmatchStatistics.StatParamType.Damage), 3);
        // A kill counts only the health that was left.
        enemy.Hit(100000, enemy.center, Vector3.forward, Player);
        // After the kill, the total damage is the damage already dealt plus what was left, which
        // equals the full MaxHealth.
        Assert.Equal(enemy.MaxHealth, DeathmatchStatistics.GetValue(Player, DeathmatchStatistics.StatParamType.Damage), 3);
        var row = Resources.FindObjectsOfTypeAll<DeathmatchStatisticsElement>().First(e => e.Name.text == Player.Name);
        // The scoreboard row shows the score with no decimals (the F0 format).
        Assert.Equal(enemy.MaxHealth.ToString("F0"), row.Score.text);

        // A rocket that bursts close by hurts its own tank too; only the health taken from the other tank counts.
        BattleTests.Battle(tank: 3);
        CalmBots();
        enemy = EnemyAhead(6);
        Player.GetComponent<WeaponController>().ShotSpecial();
        Launch.Frames(20);
        Assert.True(Player.health < 1);
        Assert.Equal((1 - enemy.health) * enemy.MaxHealth, DeathmatchStatistics.GetValue(Player, DeathmatchStatistics.StatParamType.Damage), 3);
    }

    [Fact]
    public void ThePlayersShotsHitsAndSniperDamageMakeTheResultsAccuracy()
    {
        BattleTests.Battle();
        CalmBots();
        EnemyAhead(20);
        var weapons = Player.GetComponent<WeaponController>();
        // With SniperState on, the special shot counts as sniper damage.
        weapons.SniperState = true;
        weapons.ShotSpecial();
        Launch.Frames(20);
        // The machine gun is turned straight up so that its shot misses: 2 shots with 1 hit.
        weapons.CurrentWeapons[Weapon.WeaponPlace.Machinegun].WeaponObject.RotatePoint.rotation = Quaternion.LookRotation(Vector3.up);
        weapons.ShotMachinegun();
        Launch.Frames(60);
        var stats = GameController.GameStatsCounter;
        Assert.Equal(2, stats.GetStats(GameStatsCounter.StatType.ShootCount));
        Assert.Equal(1, stats.GetStats(GameStatsCounter.StatType.HitCount));
        // The sniper shot's damage: the main gun's, with the tank's bonus, times the zoom's 2.5.
        var damage = WeaponList.Items[Weapon.WeaponType.Maingun].BaseDamage * new TankParamsManager(Player.PlayerParams.TankID, StaticData.Technologies[Player.PlayerParams.TankID]).GetBonus(TankStat.StatType.Damage);
        Assert.Equal(damage * 2.5f, stats.GetStats(GameStatsCounter.StatType.SniperDamage), 3);
        var window = ResultTests.Finish();
        // 1 hit out of 2 shots shows as 0.5 in the P0 format. Both sides use the current culture,
        // so the percent sign's place does not matter.
        Assert.Equal(0.5f.ToString("P0"), Launch.Text(window, "AccuracyCount"));
    }

    [Fact]
    public void ARaisedForceFieldStopsEnemyBulletsButNotItsOwners()
    {
        // Tank 3 raises its field with SpecialAction, before either side fires.
        BattleTests.Battle(tank: 3);
        CalmBots();
        var enemy = EnemyAhead(20);
        var enemyGun = enemy.GetComponent<WeaponController>().CurrentWeapons[Weapon.WeaponPlace.Machinegun].WeaponObject;
        enemyGun.RotatePoint.rotation = Quaternion.LookRotation(Player.center - enemyGun.FirePoint.position);
        var weapons = Player.GetComponent<WeaponController>();
        weapons.SpecialAction();
        float health = Player.health, enemyHealth = enemy.health;
        enemy.GetComponent<WeaponController>().ShotMachinegun();
        weapons.ShotSpecial();
        Launch.Frames(30);
        // The bot's bullet is stopped, so the player's health stays unchanged. The player's own
        // shot still passes out through the field and hurts the bot.
        Assert.Equal(health, Player.health);
        Assert.True(enemy.health < enemyHealth);
        // Once the field is down, the same shot hits.
        Launch.Frames(60 * 6);
        enemyGun.RotatePoint.rotation = Quaternion.LookRotation(Player.center - enemyGun.FirePoint.position);
        enemy.GetComponent<WeaponController>().ShotMachinegun();
        Launch.Frames(30);
        Assert.True(Player.health < health);
    }

    [Fact]
    public void TheAirstrikeShellMarksItsPointWithSmokeAndTheStrikeFollows()
    {
        // Tank 5's SpecialAction launches a single airstrike shell.
        BattleTests.Battle(tank: 5);
        CalmBots();
        Player.GetComponent<WeaponController>().SpecialAction();
        Assert.Single(Flying(BulletController.BulletsType.AirstrikeBullet));
        Launch.Frames(60);
        // Exactly one active AirstrikeMaker is expected, at the shell's point, after 60 frames.
        var smoke = Resources.FindObjectsOfTypeAll<AirstrikeMaker>().Single(m => m.gameObject.activeSelf);
        var enemy = WorldController.TankDuelistMapActiveList[0];
        enemy.transform.position = smoke.transform.position;
        float health = enemy.health;
        Launch.Frames(60 * 3);
        // The strike launches MissileCount squared mortar shells. For example, a MissileCount of 3
        // gives 9.
        Assert.Equal(smoke.MissileCount * smoke.MissileCount, Flying(BulletController.BulletsType.MortarBullet).Length);
        // Four more seconds let the mortar shells land on the bot placed on the smoke.
        Launch.Frames(60 * 4);
        Assert.True(enemy.health < health);
    }

    [Fact]
    public void ADestroyedTanksDropComesDownAndIsCollected()
    {
        BattleTests.Battle();
        CalmBots();
        float money = PlayerInfo.Get(PlayerInfo.Param.Money);
        // As a destroyed tank launches its drop: upwards from above the wreck, here beside the player.
        var wreck = Player.position + Player.transform.right * 10;
        // The drop is launched 2 units above the wreck, upward at 10 per second. After 3 seconds
        // it must rest at a height of 1.
        CollectableItemsController.Show(CollectableItem.CollectableType.Money, wreck + new Vector3(0, 2, 0), 30, true, Vector3.up * 10);
        Launch.Frames(60 * 3);
        var drop = CollectableItemsController.ActiveItems.Single();
        Assert.Equal(1, drop.transform.position.y, 3);
        // Only x and z are taken from the drop. The player keeps its own height, so the drop is
        // picked up by touch.
        Player.transform.position = new Vector3(drop.transform.position.x, Player.position.y, drop.transform.position.z);
        Launch.Frames(10);
        Assert.Equal(money + 30, PlayerInfo.Get(PlayerInfo.Param.Money));
    }

    /// <summary>
    /// Only active bullets of the given type are counted, including any under inactive objects.
    /// </summary>
    static BulletBase[] Flying(BulletController.BulletsType type) => Resources.FindObjectsOfTypeAll<BulletBase>().Where(b => b.isActive && b.Type == type).ToArray();

    [Fact]
    public void EachSpecialWeaponWorksThroughItsOwnPath()
    {
        // Shotgun: nine pellets at once.
        BattleTests.Battle(tank: 2);
        CalmBots();
        Player.GetComponent<WeaponController>().ShotMachinegun();
        Assert.Equal(9, Flying(BulletController.BulletsType.ShotgunBullet).Length);

        // Rocket: the blast hurts a tank beside the point of impact.
        BattleTests.Battle(tank: 3);
        CalmBots();
        var enemy = WorldController.TankDuelistMapActiveList[0];
        var weapons = Player.GetComponent<WeaponController>();
        var gun = weapons.CurrentWeapons[Weapon.WeaponPlace.SpecialGun].WeaponObject;
        // The bot stands 30 units along the gun and 2 units to the side. Only the rocket's blast,
        // not a direct hit, can reach it.
        enemy.transform.position = gun.FirePoint.position + gun.FirePoint.forward * 30 + gun.FirePoint.right * 2;
        float health = enemy.health;
        weapons.ShotSpecial();
        Launch.Frames(60);
        Assert.True(enemy.health < health);

        // Autotarget rocket: it follows the target that the tank looks at.
        BattleTests.Battle(tank: 4);
        CalmBots();
        enemy = WorldController.TankDuelistMapActiveList[0];
        // The bot stands 40 units along the targeting direction and 1.5 units lower.
        enemy.transform.position = Player.TargettingTransform.position + Player.TargettingTransform.forward * 40 - Vector3.up * 1.5f;
        Player.GetComponent<WeaponController>().ShotSpecial();
        // The target is read right after the shot, with no frames run.
        Assert.Equal(enemy, Flying(BulletController.BulletsType.AutotargetRocket).Single().Target);

        // EMS: powers off what is in range (here the player himself, from a bot's blast).
        BattleTests.Battle(tank: 1);
        CalmBots();
        // The Enemy faction stands for the bot's side. The player in range is powered off at once.
        WeaponController.CheckPowerOff(Player.center, 10, 5, DestroybleObject.Faction.Enemy);
        Assert.True(((MapActiveObject)Player).isPowerOff);

        // Laser: one beam, aimed again at each shot.
        BattleTests.Battle(tank: 6);
        CalmBots();
        weapons = Player.GetComponent<WeaponController>();
        weapons.ShotMachinegun();
        var beam = Flying(BulletController.BulletsType.Laser).Single();
        Launch.Frames(10);
        // A second shot 10 frames later reuses the same beam rather than adding a new one.
        weapons.ShotMachinegun();
        Assert.True(beam.isActive);
        Assert.Single(Flying(BulletController.BulletsType.Laser));
    }

    [Fact]
    public void TheCameraFollowsTheTankAndTheBinocularsZoom()
    {
        BattleTests.Battle();
        CalmBots();
        Hud.MoveControl.Direction = new Vector2(0, 1);
        Launch.Frames(120);
        var camera = StaticController.Camera.transform;
        // After two seconds of driving, the camera stays within 15 units of the tank.
        Assert.True((camera.position - Player.position).magnitude < 15);
        float fov = StaticController.Camera.fieldOfView;
        // The binocular zoom also switches the guns to sniper state, as the last check shows.
        Hud.CameraControll.ZoomAction();
        Launch.Frames(90);
        Assert.True(Hud.CameraControll.CameraZoom > 1);
        Assert.True(StaticController.Camera.fieldOfView < fov);
        Assert.True(Player.GetComponent<WeaponController>().SniperState);
    }
}

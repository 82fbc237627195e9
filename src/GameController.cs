/*
 * Runs one battle session. Init wires up the world and mission controllers, marks mission targets
 * and starts music. The Start coroutine then begins the level with time frozen and branches on
 * tutorial state. ObjectDestroyed is the static entry point for destructions while isGame is set.
 * It feeds PlayerStatsCounter, DeathmatchStatistics, medals, rewards and respawns through
 * DuelRespController. ObjectInWaypoint, CheckTrigger and CheckWon end or win missions from
 * waypoint and target state. The static fields instance, isGame and GameStatsCounter are shared
 * state, cleared in OnDestroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Dordevel;
using DG.Tweening;
public class GameController : MonoBehaviour
{

    /// <summary>
    /// Gates ObjectDestroyed and ObjectInWaypoint. It is set only by StartLevel and cleared by
    /// Init, GameOver, GameWon and OnDestroy.
    /// </summary>
    public static bool isGame { get; private set; }
    public WorldController WorldController;
    public WorldMissionController WorldMissionController;
    public DuelRespController DuelResp;
    public static GameController instance;
    private TutorialMessage noteMessage;

    /// <summary>
    /// Assigns instance, so the static handlers can reach DuelResp and noteMessage only after this
    /// has run. GameStatsCounter is created here and created again in StartLevel.
    /// </summary>
    public void Init(WorldController worldController)
    {
        WorldController = worldController;
        WorldMissionController = WorldController.GetComponent<WorldMissionController>();
        DuelResp = WorldController.GetComponent<DuelRespController>();
        GameStatsCounter = new GameStatsCounter();
        // Uses the default track when the mission's music name is null or empty.
        string mus = ((MissionData.Missions[StaticData.CurrentMission].MusicName == null) || (MissionData.Missions[StaticData.CurrentMission].MusicName.Length == 0)) ? "fight_music" : MissionData.Missions[StaticData.CurrentMission].MusicName;
        if (WorldMissionController != null)
        {
            WorldMissionController.Init();
            // Flags every object in the primary and secondary mission targets as a target.
            for (int i = 0; i < WorldMissionController.Targets.Length; i++)
            {
                for (int j = 0; j < WorldMissionController.Targets[i].Target.Length; j++)
                {
                    WorldMissionController.Targets[i].Target[j].isTarget = true;
                }
            }
            for (int i = 0; i < WorldMissionController.SecondaryTargets.Length; i++)
            {
                for (int j = 0; j < WorldMissionController.SecondaryTargets[i].Target.Length; j++)
                {
                    WorldMissionController.SecondaryTargets[i].Target[j].isTarget = true;
                }
            }
        }
        instance = this;
        isGame = false;
        SoundManager.PlayMusic(mus);
    }

    /// <summary>
    /// timeScale is set to 0 before StartLevel. The half-second wait uses real time, so it still
    /// elapses while time is frozen; then the loading screen is hidden. The polygon tutorial
    /// resumes time at once, and step 9 resumes it when the mission message hides. The step 11 and
    /// default branches do not restore timeScale here.
    /// </summary>
    IEnumerator Start()
    {
        AmplitudeParams.SetParams();

        Time.timeScale = 0f;
        StartLevel();
        yield return new WaitForSecondsRealtime(0.5f);
        StaticController.LoadLevel.SceneLoaded();
        yield return null;
        Debug.Log("HungarTutorial: " + HungarTutorial.GetStep());
        if (PolygonTutorial.isActive)
        {
            Time.timeScale = 1f;
        }
        else if (HungarTutorial.GetStep() == 9)
        {
            // Step 9 pauses the game while the mission message is up. It also shows a kill note
            // starting at 0/2, which ObjectDestroyed advances.
            FightUI.MissionMessage.OnShow = () =>
            {
                Time.timeScale = 0f;
            };
            FightUI.MissionMessage.Show(Localizator.s("PilygonTutorial_message11"), string.Empty, 0f);
            FightUI.MissionMessage.OnHide = () =>

            {
                Time.timeScale = 1f;
            };
            GameObject noteObj = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefab/Game/FightUI/TutorialNotePanel"));
            noteMessage = noteObj.GetComponentInChildren<TutorialMessage>();
            if (noteMessage != null)
            {
                noteMessage.Init(false);
                noteMessage.InstantHide();
                noteMessage.Show(Localizator.s("PilygonTutorial_message5"), "0/2", 0f);
            }
        }
        else if (HungarTutorial.GetStep() == 11)
        {
            // Step 11 shows its message and opens the deathmatch connect screen on hide, and
            // starts the first-battle tracker that GameOver stops.
            FightUI.MissionMessage.OnShow = () =>
            {
                Time.timeScale = 0f;
            };
            FightUI.MissionMessage.Show(Localizator.s("PilygonTutorial_message12"), string.Empty, 0f);
            FightUI.MissionMessage.OnHide = () =>
                {
                    DeathmatchStatistics.ShowConnect();
                };
            FirstBattleTracker.StartTracker();
        }
        else
        {
            DeathmatchStatistics.ShowConnect();
        }
        DeviceReproter.GetInstance().RecordFramerate(10.0f, 5.0f);
    }

    /// <summary>
    /// The polygon tutorial logs nothing. Step 9 logs only the tutorial start event. Other battles
    /// increment DeathMatchStart and log battle_start with map, tank, bot and player strength
    /// values.
    /// </summary>
    public void StartLevel()
    {
        GameStatsCounter = new GameStatsCounter();

        if (!PolygonTutorial.isActive)
        {
            if (HungarTutorial.GetStep() == 9)
            {
                Amplitude.Instance.logEvent("tutorial_battle_start");
            }
            else
            {
                PlayerStatsCounter.AddStat(PlayerStatsCounter.StatType.DeathMatchStart, 1);
                Amplitude.Instance.logEvent("battle_start", new Dictionary<string, object>() 
            { 
                {"mapname", MissionData.Missions[StaticData.CurrentMission].Name},
                { "tank", StaticData.PlayerParams.TankID},
                { "bot_diff", BotDifficulty.GetBaseDifficulty()},
                { "bot_str", BotDifficulty.GetBaseStrenght()},
                { "player_str", Utils.CalcTankStrenght(StaticData.PlayerParams.TankID, StaticData.Technologies[StaticData.PlayerParams.TankID])}
            });
            }
        }


        // Duelists are marked as targets and the world is started before isGame turns true, so
        // ObjectDestroyed ignores anything destroyed during setup.
        for (int i = 0; i < WorldController.TankDuelistMapActiveList.Count; i++)
        {
            WorldController.TankDuelistMapActiveList[i].isTarget = true;
        }
        WorldController.StartLevel();
        isGame = true;
    }

    /// <summary>
    /// Clears isGame first, so later destructions are ignored, then stops the tracker and shows the
    /// results screen.
    /// </summary>
    public void GameOver(string message = "")
    {
        isGame = false;
        FirstBattleTracker.StopTracker();
        DeathmatchStatistics.ShowResult();
    }

    public void GameWon()
    {
        isGame = false;
    }

    /// <summary>
    /// Steps run in this order: tutorial hook, global stats, victim stats, killer stats and medals,
    /// kill medal counter, respawn, rewards. For example, a player ram kill that is also a sniper
    /// shot shows both medals and adds 15 + 5 = 20 score.
    /// </summary>
    public static void ObjectDestroyed(DestroybleObject destroyedObject,
        DestroybleObject sender = null,
        Weapon.WeaponType weaponType = Weapon.WeaponType.None,
        bool sniperShot = false)
    {
        if (!isGame)
        {
            return;
        }
        if (PolygonTutorial.isActive)
        {
            PolygonTutorial.instantiate.OnTargetDestroy(destroyedObject, sniperShot);
            // In the polygon tutorial the player's death reloads the scene, but the rest of this
            // method still runs.
            if (destroyedObject.Type == DestroybleObject.ObjectType.CurrentPlayer)
            {
                StaticController.LoadLevel.LoadScene();
            }
        }

        PlayerStatsCounter.DestroyObject(destroyedObject, sender, weaponType);
        MapActiveObject target = destroyedObject as MapActiveObject;
        if (target != null)
        {
            FightUI.BattleLog.Show(sender, target: destroyedObject);
            DeathmatchStatistics.AddValue(target, DeathmatchStatistics.StatParamType.Death, 1);
            // When the player dies, the binoculars are hidden and a death is counted. The restore
            // screen is scheduled after 2 seconds only past tutorial step 10.
            if (target == WorldController.PlayerMachine)
            {
                WorldController.FightUi.BinocularsPanel.ForceHide();
                if (HungarTutorial.GetStep() > 10)
                {
                    Timer.StartTimer(2, DeathmatchStatistics.ShowRestore);
                }
                GameStatsCounter.Add(GameStatsCounter.StatType.Deaths, 1);
            }
        }

        MapActiveObject sendObject = sender as MapActiveObject;
        if (sendObject != null)
        {
            DeathmatchStatistics.AddValue(sendObject, DeathmatchStatistics.StatParamType.Kill, 1);
            if (sendObject == WorldController.PlayerMachine)
            {
                PlayerStatsCounter.AddStat(PlayerStatsCounter.StatType.DeathMatchKill, 1);

                GameStatsCounter.Add(GameStatsCounter.StatType.DuelTanksDestroyed, 1);

                if (weaponType == Weapon.WeaponType.Ram)
                {
                    FightMedals.Show(FightMedals.MedalType.RamKill, 15.0f.ToString("F0"));
                    DeathmatchStatistics.AddValue(sendObject, DeathmatchStatistics.StatParamType.Score, 15);
                }

                if (sniperShot)
                {
                    FightMedals.Show(FightMedals.MedalType.SniperKill, 5.0f.ToString("F0"));
                    DeathmatchStatistics.AddValue(sendObject, DeathmatchStatistics.StatParamType.Score, 5);
                }

                // In tutorial step 9 each player kill updates the note, for example 1/2. The
                // second kill hides the note and ends the game.
                if (HungarTutorial.GetStep() == 9 && instance.noteMessage != null)
                {

                    instance.noteMessage.Show(Localizator.s("PilygonTutorial_message5"),
                    GameStatsCounter.GetStats(GameStatsCounter.StatType.DuelTanksDestroyed).ToString("F0") + "/2", 0.0f);

                    if (GameStatsCounter.GetStats(GameStatsCounter.StatType.DuelTanksDestroyed) >= 2)
                    {
                        instance.noteMessage.Hide();
                        instance.GameOver(string.Empty);
                    }
                }
            }
        }
        // Either argument may be null here when the sender or the victim is not a MapActiveObject.
        FightMedalsCounter.AddKill(sendObject, target);

        // Outside the polygon tutorial, the player respawns after 2 seconds at step 9. Otherwise
        // the player respawns after 11 seconds, with a countdown, only once at least 5 battles
        // were started and 2 won; if not, no respawn is requested here. Any other destroyed object
        // respawns after 11 seconds.
        if (!PolygonTutorial.isActive)
        {
            if (target == WorldController.PlayerMachine)
            {
                if (HungarTutorial.GetStep() == 9)
                {
                    instance.DuelResp.Resp(destroyedObject, 2.0f, DeathmatchStatistics.HideStatic);
                }
                else
                {
                    if (PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.DeathMatchStart) >= 5 && PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.DeathMatchWon) >= 2)
                    {
                        instance.DuelResp.Resp(destroyedObject, 11, DeathmatchStatistics.HideStatic);
                        Timer.StartTimer(11, null, false, DeathmatchStatistics.SetTimerText);
                    }
                }
            }
            else
            {
                instance.DuelResp.Resp(destroyedObject, 11);
            }
        }

        // Rewards and per-type counts apply only to non-Friend victims. A null Reward array is
        // skipped.
        if (destroyedObject.faction != DestroybleObject.Faction.Friend)
        {
            if (destroyedObject.Reward != null)
            {
                for (int i = 0; i < destroyedObject.Reward.Length; i++)
                {
                    GameStatsCounter.Add(destroyedObject.Reward[i]);
                }
            }
            switch (destroyedObject.Type)
            {
                case DestroybleObject.ObjectType.Vechicle:
                    GameStatsCounter.Add(GameStatsCounter.StatType.VechiclesDestroyed, 1);
                    break;
                case DestroybleObject.ObjectType.Building:
                    GameStatsCounter.Add(GameStatsCounter.StatType.BuildingsDestroyed, 1);
                    break;
                case DestroybleObject.ObjectType.Tree:
                    GameStatsCounter.Add(GameStatsCounter.StatType.TreeDestroyed, 1);
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// A player death ends the game without further checks. Otherwise the win check runs first; if
    /// it ends the game, isGame is false and the VIP loss check is skipped. Destroy-type secondary
    /// targets are then completed once all their objects are inactive.
    /// </summary>
    void CheckTargets(DestroybleObject destroyedObject)
    {
        if (destroyedObject.Type == DestroybleObject.ObjectType.CurrentPlayer)
        {
            if (isGame) { GameOver(Localizator.s("YouDead")); }
            return;
        }
        if (isGame) { CheckWon(); };

        if (isGame && WorldMissionController.Targets.Any(x => x.TargetAction == WorldMissionController.MissionTarget.ActionType.Save && x.Target.Any(t => !t.isActive))) { GameOver(Localizator.s("VIPDead")); };

        for (int i = 0; i < WorldMissionController.SecondaryTargets.Length; i++)
        {
            if (!WorldMissionController.SecondaryTargets[i].Completed &&
                WorldMissionController.SecondaryTargets[i].TargetAction == WorldMissionController.MissionTarget.ActionType.Destroy)
            {
                // The Completed flag set below stops the rewards from being granted again on later
                // calls.
                if (WorldMissionController.SecondaryTargets[i].Target.Count(x => x.isActive) == 0)
                {
                    WorldMissionController.SecondaryTargets[i].Completed = true;
                    for (int j = 0; j < WorldMissionController.SecondaryTargets[i].Rewards.Length; j++)
                    {
                        GameStatsCounter.Add(WorldMissionController.SecondaryTargets[i].Rewards[j]);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns early outside a game or before Init. Only the first trigger whose Target is this
    /// object is examined, and its collider must also match waypoint.
    /// </summary>
    public static void ObjectInWaypoint(DestroybleObject destroyedObject,
        Collider waypoint,
        bool enter)
    {
        if (!isGame || instance == null || instance.WorldMissionController == null)
        {
            return;
        }


        WorldMissionController.MissionTriggerEvent trigger = instance.WorldMissionController.MissionTriggers.FirstOrDefault(x => x.Target == destroyedObject);
        if (trigger != null && trigger.Target == destroyedObject && trigger.Trigger == waypoint)
        {
            instance.CheckTrigger(trigger, destroyedObject, waypoint, enter);
        }

    }

    /// <summary>
    /// Destroy-before triggers lose the mission on the matching enter or exit. Save triggers are
    /// marked complete and run the win check. Enter-type triggers ignore exits, and exit-type
    /// triggers ignore enters.
    /// </summary>
    void CheckTrigger(WorldMissionController.MissionTriggerEvent trigger,
        DestroybleObject destroyedObject,
        Collider waypoint,
        bool enter)
    {

        switch (trigger.Type)
        {
            case WorldMissionController.MissionTriggerEvent.TriggerType.DestroyBeforeEnter:
                if (enter)
                {
                    trigger.Complete = true;
                    GameOver(Localizator.s("TargetEscaped"));
                }
                break;

            case WorldMissionController.MissionTriggerEvent.TriggerType.DestroyBeforeExit:
                if (!enter)
                {
                    trigger.Complete = true;
                    GameOver(Localizator.s("TargetEscaped"));
                }

                break;

            case WorldMissionController.MissionTriggerEvent.TriggerType.SaveUntillEnter:
                if (enter)
                {
                    trigger.Complete = true;
                    CheckWon();
                }
                break;

            case WorldMissionController.MissionTriggerEvent.TriggerType.SaveUntilExit:
                if (!enter)
                {
                    trigger.Complete = true;
                    CheckWon();
                }
                break;
        }
    }

    /// <summary>
    /// A win needs every Destroy target group to have no active object and every save trigger to be
    /// complete. With no Destroy groups and no save triggers, it wins at once.
    /// </summary>
    void CheckWon()
    {
        int missionTargetsCount = WorldMissionController.Targets.Count(x => x.TargetAction == WorldMissionController.MissionTarget.ActionType.Destroy);
        if (missionTargetsCount > 0)
        {
            if (WorldMissionController.Targets.Count(x => x.TargetAction == WorldMissionController.MissionTarget.ActionType.Destroy && x.Target.Any(t => t.isActive)) > 0)
            {
                return;
            }
        }

        for (int i = 0; i < WorldMissionController.MissionTriggers.Length; i++)
        {
            if (
                (WorldMissionController.MissionTriggers[i].Type == WorldMissionController.MissionTriggerEvent.TriggerType.SaveUntilExit
                || WorldMissionController.MissionTriggers[i].Type == WorldMissionController.MissionTriggerEvent.TriggerType.SaveUntillEnter)
              )
            {
                if (!WorldMissionController.MissionTriggers[i].Complete)
                {
                    return;
                }
            }
        }
        GameWon();
    }

    /// <summary>
    /// Clears the static state so the next scene starts fresh, then stops timers and tweens and
    /// saves preferences to the cloud.
    /// </summary>
    void OnDestroy()
    {
        isGame = false;
        instance = null;
        Timer.StopAll();
        DOTween.KillAll();
        SavePrefs.SaveToCloud();
    }

    void OnApplicationQuit()
    {
        StaticData.Save();
    }
    /// <summary>
    /// Null until Init runs; it is replaced again by StartLevel.
    /// </summary>
    public static GameStatsCounter GameStatsCounter = null;

    /// <summary>
    /// Mission ID 1 sets the WinterLevelDone pref to 0 before returning. The scene load starts
    /// before timers and tweens are killed.
    /// </summary>
    public void Hungar()
    {

        if (MissionData.Missions[StaticData.CurrentMission].ID == 1)
        {
            PlayerPrefs.SetInt("WinterLevelDone", 0);
        }
        StaticData.CurrentScene = "Hungar";
        StaticController.LoadLevel.LoadScene();
        Timer.StopAll();
        DOTween.KillAll();
    }
}

/*
 * Drives a staged tutorial on the practice range. _step selects the stage, Action sets up the UI,
 * targets and analytics for that stage, and the player's progress moves it on by assigning Step.
 * FixedUpdate watches waypoint distance and UI state each physics tick, OnTargetDestroy counts
 * kills of the two target tanks, and RotateHead sums turret rotation, each acting only in the
 * stages it handles. Several stages end by attaching a one-shot OnHide callback to a message or
 * panel, so the next stage begins when that panel finishes hiding. Init must run before
 * StartTutorial, and OnDestroy clears the static state that Init sets.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class PolygonTutorial : TutorialController
{
    /// <summary>
    /// Set by Init only when the tutorial is active and cleared in OnDestroy, so it stays null when
    /// the tutorial is skipped.
    /// </summary>
    public static PolygonTutorial instantiate;

    public WorldController WorldController;
    public TutorialMessage BaseControlMessage;
    public TutorialMessage MoveMessage;
    public TutorialMessage NotePanel;
    public TutorialMessage EllipseButtonWave;
    public TutorialMessage EllipseSmallButtonWave;
    public TutorialMessage SniperButtonMessage;
    public TutorialMessage NoteMessage;
    public RadarImpulse FirstWaypoint;
    public RadarImpulse SecondWaypoint;
    public RadarImpulse ThirdWaypoint;
    public TutorialGraphicsOptimize GraphicsOptimize;
    public TutorialControlElement ControlElementMessage;
    public TankDuelist TargetDuelist0;
    public TankDuelist TargetDuelist1;
    public Transform SniperPosition0;
    public Transform SniperPosition1;
    public GameObject Border0;
    public GameObject Border1;
    public GameObject MoveAnimation;
    public TutorialMessage MissionCompete;
    public PolygonTutorialTargetArrow TargetArrow;

    /// <summary>
    /// Mirrors Active after Init so other code can query it without an instance; reset to false in
    /// OnDestroy.
    /// </summary>
    public static bool isActive { get; private set; }
    
    private Tween _messageTween;
    private Sequence _radarTween;
    /// <summary>
    /// Running sum of the turret rotation deltas that RotateHead receives during stage 1.
    /// </summary>
    private float _tankHeadRotation;
    private float _hideTimer;
    /// <summary>
    /// Counts binocular-shot kills in stage 6; it is reset when that stage starts and compared
    /// against 2 to finish it.
    /// </summary>
    private int _sniperKills;

    public override void Init()
    {
        base.Init();

        int hungarStep = HungarTutorial.GetStep();
        _step = 0;
        
        // A HungarTutorial step of 7 or more turns this tutorial off; stage 7 of Action saves 7
        // under the "HungarTutorial" key.
        if (hungarStep >= 7)
        {
            Active = false;
        }

        isActive = Active;

        // When inactive, nothing below runs, so the messages keep their scene state and
        // instantiate stays null.
        if (!Active)
        {
            return;
        }

        // Each message is initialised and hidden without animation, so none is visible before its
        // stage calls Show.
        GraphicsOptimize.Init();
        GraphicsOptimize.InstantHide();
        ControlElementMessage.Init(false);
        ControlElementMessage.InstantHide();
        MoveMessage.Init(false);
        MoveMessage.InstantHide();
        MissionCompete.Init(false);
        MissionCompete.InstantHide();
        NotePanel.Init(false);
        NotePanel.InstantHide();
        NoteMessage.Init(false);
        NoteMessage.InstantHide();
        EllipseButtonWave.Init(false);
        EllipseButtonWave.InstantHide();
        EllipseSmallButtonWave.Init(false);
        EllipseSmallButtonWave.InstantHide();
        SniperButtonMessage.Init(false);
        SniperButtonMessage.InstantHide();
        TargetArrow.Hide();
        
        instantiate = this;
    }

    public override void StartTutorial()
    {
        // The waypoints are initialised but deactivated; stages 1 to 3 activate them one at a
        // time.
        FirstWaypoint.Init();
        FirstWaypoint.gameObject.SetActive(false);
        SecondWaypoint.Init();
        SecondWaypoint.gameObject.SetActive(false);
        ThirdWaypoint.Init();
        ThirdWaypoint.gameObject.SetActive(false);
        // The top panel and pause button stay off for the tutorial; stage 7 then hides the whole
        // fight UI.
        WorldController.FightUi.TopPanel.Hide();
        WorldController.FightUi.PauseButton.gameObject.SetActive(false);
        Action();
    }

    public override void Action()
    {
        SendAnalitic();
        
        if (_messageTween != null)
        {
            _messageTween.Kill();
        }
        
        // Stages 1-3 and 5-6 wait for FixedUpdate, RotateHead or OnTargetDestroy to move on.
        // Stages 0 and 4 move on when a message finishes hiding. Stage 7 is the last stage.
        switch (_step)
        {
            case 0:
                // Shooting and binocular buttons start hidden; stage 5 re-enables the two gun
                // buttons and stage 6 the binoculars.
                WorldController.FightUi.MachinegunShot.gameObject.SetActive(false);
                WorldController.FightUi.SpecialShot.gameObject.SetActive(false);
                WorldController.FightUi.BinocularsButton.gameObject.SetActive(false);
                BaseControlMessage.Show();
                // The handler removes itself after firing, so later hides of this message cannot
                // re-enter stage 1.
                BaseControlMessage.OnHide = () =>
                {
                    Step = 1;
                    BaseControlMessage.OnHide = null;
                };
                Amplitude.Instance.logEvent("tutorial_start");
                DOVirtual.DelayedCall(1f, () =>
                {
                    Dordevel.SavePrefs.SetInt("FirstLaunchGraphic_fail", 0, false);
                });
                break;
            case 1:
                FirstWaypoint.ShowImpulse(FirstWaypoint.transform.position, -1f);
                TargetArrow.Show(new[]{FirstWaypoint.transform});
                // The panel counter shows waypoints reached: 0/3 here, then 1/3, 2/3 and 3/3 as
                // stages 2 to 4 run.
                NotePanel.Show(Localizator.s("PilygonTutorial_message3"), "0/3", 0f);
                NoteMessage.Show(Localizator.s("reach_point"), string.Empty, 2f);
                Amplitude.Instance.logEvent("tutorial_joystick");
                break;
            case 2:
                NotePanel.Show(Localizator.s("PilygonTutorial_message3"), "1/3", 0f);
                SecondWaypoint.ShowImpulse(SecondWaypoint.transform.position, -1f);
                TargetArrow.Show(new[]{SecondWaypoint.transform});
                // The waypoint just reached is deactivated and the arrow retargets the next one.
                FirstWaypoint.gameObject.SetActive(false);
                Amplitude.Instance.logEvent("tutorial_c_point", new Dictionary<string, object> { { "num", 1 } });
                break;
            case 3:
                NotePanel.Show(Localizator.s("PilygonTutorial_message3"), "2/3", 0f);
                Amplitude.Instance.logEvent("tutorial_c_point", new Dictionary<string, object> { { "num", 2 } });
                ThirdWaypoint.ShowImpulse(ThirdWaypoint.transform.position, -1f);
                SecondWaypoint.gameObject.SetActive(false);
                TargetArrow.Show(new[]{ThirdWaypoint.transform});
                break;
            case 4:
                TargetArrow.Hide();
                NotePanel.Show(Localizator.s("PilygonTutorial_message3"), "3/3", 0f);
                NoteMessage.Show(Localizator.s("good_job"), string.Empty, 2f);
                Amplitude.Instance.logEvent("tutorial_c_point", new Dictionary<string, object> { { "num", 3 } });
                ThirdWaypoint.gameObject.SetActive(false);
                // The panel hides after one second, and its one-shot OnHide then starts stage 5,
                // which gives the "good job" note time to show.
                DOVirtual.DelayedCall(1f, NotePanel.Hide);
                NotePanel.OnHide = () =>
                {
                    Step = 5;
                    NotePanel.OnHide = null;
                };
                break;
            case 5:
                WorldController.FightUi.MachinegunShot.gameObject.SetActive(true);
                WorldController.FightUi.SpecialShot.gameObject.SetActive(true);
                // Both target tanks are reset and locked to the "Stay" mind before the arrow
                // points at them.
                TargetDuelist0.ReInit();
                TargetDuelist0.LockMind("Stay", true);
                TargetDuelist1.ReInit();
                TargetDuelist1.LockMind("Stay", true);
                TargetArrow.Show(new[] { TargetDuelist0.transform, TargetDuelist1.transform });
                NotePanel.Show(Localizator.s("PilygonTutorial_message5"), "0/2", 0f);
                NoteMessage.Show(Localizator.s("PilygonTutorial_message5"), string.Empty, 2f);
                Amplitude.Instance.logEvent("tutorial_tank_swipe");
                break;
            case 6:
                WorldController.FightUi.BinocularsButton.gameObject.SetActive(true);
                // The counter is reset here because stage 6 counts only kills made with a sniper
                // shot.
                _sniperKills = 0;
                EllipseButtonWave.gameObject.SetActive(false);
                TargetDuelist0.ReInit();
                TargetDuelist0.LockMind("Stay", true);
                // The targets are placed on the sniper marker transforms, with both position and
                // rotation copied.
                TargetDuelist0.transform.position = SniperPosition0.transform.position;
                TargetDuelist0.transform.eulerAngles = SniperPosition0.transform.eulerAngles;
                TargetDuelist1.ReInit();
                TargetDuelist1.LockMind("Stay", true);
                TargetDuelist1.transform.position = SniperPosition1.transform.position;
                TargetDuelist1.transform.eulerAngles = SniperPosition1.transform.eulerAngles;
                TargetArrow.Show(new[] { TargetDuelist0.transform, TargetDuelist1.transform });
                Amplitude.Instance.logEvent("tutorial_aim");
                // The small wave highlight is laid over the binoculars button; FixedUpdate hides
                // it once zoom is active.
                ShowWaveAnitation(EllipseSmallButtonWave, WorldController.FightUi.BinocularsButton.gameObject);
                NotePanel.Show(Localizator.s("PilygonTutorial_message10"), "0/2", 0f);
                NoteMessage.Show(Localizator.s("PilygonTutorial_message10"), string.Empty, 2f);
                break;
            case 7:
                TargetArrow.Hide();
                EllipseButtonWave.gameObject.SetActive(false);
                MissionCompete.Show(Localizator.s("mission_complete").ToUpper(), string.Empty, 0f);
                // Five seconds after the completion banner, control passes to
                // GameController.Hungar; experience is zeroed at once.
                DOVirtual.DelayedCall(5f, () =>
                {
                    GameController.instance.Hungar();
                });
                WorldController.FightUi.Hide();
                PlayerInfo.Set(PlayerInfo.Param.Experience, 0f);
                Dordevel.SavePrefs.SetInt("HungarTutorial", 7, false);
                break;
        }
    }

    /// <summary>
    /// Lays a highlight message over a UI element by copying its size, pivot and anchored position,
    /// then shows it; null or empty text uses the plain Show overload. The overlay lines up only if
    /// both rect transforms share anchors and parent space, because sizeDelta and anchoredPosition
    /// are relative to those.
    /// </summary>
    public static void ShowWaveAnitation(TutorialMessage message, GameObject canvasTarget, string messageText = "")
    {
        RectTransform canvasTransform = canvasTarget.GetComponent<RectTransform>();
        RectTransform waveTransform = message.GetComponent<RectTransform>();
        waveTransform.sizeDelta = canvasTransform.sizeDelta;
        waveTransform.pivot = canvasTransform.pivot;
        waveTransform.anchoredPosition = canvasTransform.anchoredPosition;

        if (string.IsNullOrEmpty(messageText))
        {
            message.Show();
        }
        else
        {
            message.Show(messageText, string.Empty, 0f);
        }

    }

    void FixedUpdate()
    {
        // Polls every physics tick. A waypoint counts as reached when the player is under 5 units
        // away in 3D; for example, an offset of (3, 0, 4) gives exactly 5 and does not count yet.
        switch (_step)
        {
            case 1:
                if ((WorldController.PlayerMachine.position - FirstWaypoint.transform.position).magnitude < 5f)
                {
                    Step = 2;
                }
                break;
            case 2:
                if ((WorldController.PlayerMachine.position - SecondWaypoint.transform.position).magnitude < 5f)
                {
                    Step = 3;
                }
                break;
            case 3:
                if ((WorldController.PlayerMachine.position - ThirdWaypoint.transform.position).magnitude < 5f)
                {
                    Step = 4;
                }
                break;
            case 5:
                // Once auto-targeting has a target, the wave is laid over the special shot button;
                // the isActiveAndEnabled check keeps it from being reshown every tick.
                if (WorldController.FightUi.AutoTargetController.PlayerCurrentTarget != null &&
                    !EllipseButtonWave.isActiveAndEnabled)
                {
                    ShowWaveAnitation(EllipseButtonWave, WorldController.FightUi.SpecialShot.gameObject);
                }
                break;
            case 6:
                // Once the player zooms, the binoculars highlight is hidden; the
                // isActiveAndEnabled check avoids calling Hide when it is already hidden.
                if (WorldController.FightUi.CameraControll.ZoomIsActive && EllipseSmallButtonWave.isActiveAndEnabled)
                {
                    EllipseSmallButtonWave.Hide();
                }
                break;
        }
    }

    /// <summary>
    /// Progress is judged from the two targets' MapActiveObject.isActive flags rather than from
    /// target, which is used only to respawn a tank in stage 6.
    /// </summary>
    public void OnTargetDestroy(DestroybleObject target, bool sniperShot)
    {
        switch (_step)
        {
            case 5:
                // With both targets gone, the stage ends two seconds later, when the panel's
                // one-shot OnHide starts stage 6.
                if (TargetDuelist0.MapActiveObject.isActive == false && TargetDuelist1.MapActiveObject.isActive == false)
                {
                    TargetArrow.Hide();
                    if (MoveMessage.isActiveAndEnabled)
                    {
                        MoveMessage.Hide();
                    }
                    NotePanel.Show(Localizator.s("PilygonTutorial_message5"), "2/2", 0f);
                    NoteMessage.Show(Localizator.s("good_job"), string.Empty, 2f);
                    DOVirtual.DelayedCall(2f, () =>
                    {
                        NotePanel.OnHide = () =>
                        {
                            Step = 6;
                            NotePanel.OnHide = null;
                        };
                        NotePanel.Hide();
                    });
                    Amplitude.Instance.logEvent("tutorial_tank_killed", new Dictionary<string, object> { { "num", 2 } });
                } else
                {
                    // With exactly one target gone, the arrow points only at the survivor. A kill
                    // of any other object leaves both flags true and changes nothing.
                    if (TargetDuelist0.MapActiveObject.isActive == false ||
                        TargetDuelist1.MapActiveObject.isActive == false)
                    {
                        if (MoveMessage.isActiveAndEnabled)
                        {
                            MoveMessage.Hide();
                        }
                        TargetArrow.Show(new Transform[]
                        {
                            TargetDuelist0.MapActiveObject.isActive ? TargetDuelist0.transform : TargetDuelist1.transform
                        });
                        NotePanel.Show(Localizator.s("PilygonTutorial_message5"), "1/2", 0f);
                        Amplitude.Instance.logEvent("tutorial_tank_killed", new Dictionary<string, object> { { "num", 1 } });
                    }
                }
                break;
            case 6:
                // A kill made without the binoculars does not count: after two seconds the same
                // tank is reset, and the method returns before counting.
                if (sniperShot == false)
                {
                    NoteMessage.Show(Localizator.s("PilygonTutorial_message6"), string.Empty, 2f);
                    TankDuelist deadTank = target.GetComponent<TankDuelist>();
                    if (deadTank != null)
                    {
                        DOVirtual.DelayedCall(2f, () => {
                            // Position is read before ReInit and written back after it, and only
                            // yaw is kept, so the tank reappears level where it died.
                            Vector3 oldPos = deadTank.transform.position;
                            deadTank.ReInit();
                            deadTank.LockMind("Stay", true);
                            deadTank.transform.position = oldPos;
                            Vector3 oldEuler = deadTank.transform.eulerAngles;
                            oldEuler.x = 0f;
                            oldEuler.z = 0f;
                            deadTank.transform.eulerAngles = oldEuler;
                        });
                    }
                    return;
                }
                // A sniper kill counts only while at least one target flag is false. The first
                // kill shows 1/2, the second shows 2/2 and ends the stage.
                if (TargetDuelist0.MapActiveObject.isActive == false || TargetDuelist1.MapActiveObject.isActive == false)
                {
                    _sniperKills++;
                    NotePanel.Show(Localizator.s("PilygonTutorial_message10"), _sniperKills + "/2", 0f);
                    Amplitude.Instance.logEvent("tutorial_tank_killed_aim", new Dictionary<string, object> { { "num", _sniperKills } });
                }
                if (_sniperKills >= 2)
                {
                    TargetArrow.Hide();
                    NoteMessage.Show(Localizator.s("good_job"), string.Empty, 2f);
                    DOVirtual.DelayedCall(2f, () =>
                    {
                        NotePanel.OnHide = () =>
                        {
                            Step = 7;
                            NotePanel.OnHide = null;
                        };
                        NotePanel.Hide();
                    });
                }
                break;
        }
    }

    /// <summary>
    /// Only in stage 1, turret rotation deltas add up, and a total of 40 or more advances to stage
    /// 2. With deltas of 15 per call, the third call reaches 45.
    /// </summary>
    public void RotateHead(float deltaRotate)
    {
        if (!Active || _step != 1)
        {
            return;
        }

        _tankHeadRotation += deltaRotate;

        if (_tankHeadRotation >= 40f)
        {
            Step = 2;
        }
    }

    /// <summary>
    /// Clears the static references so that a destroyed tutorial no longer reports itself active.
    /// </summary>
    void OnDestroy()
    {
        instantiate = null;
        isActive = false;
    }
}

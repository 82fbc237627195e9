/*
 * Runs the hangar's step-by-step tutorial as a state machine on _step. Init picks the starting
 * step from saved progress or from NewWindowTutorStep, and Action does the entry work for
 * whichever step is current. Steps up to LastStep form the first-run flow, 14 to 20 the technology
 * window lesson and 21 to 26 the premium lesson. A step advances when Step is assigned, either
 * directly or from TutorialMessage hide callbacks, window show and hide callbacks, or Update
 * polling game data. Steps that find the ExperienceWindow open park in waitExperienceStep until
 * CheckActiveOnLevelUp replays them, and checkpoints go to SavePrefs so progress survives a
 * restart.
 */
using DG.Tweening;
using UnityEngine;
using System.Linq;
using UnityEngine.UI;
using Dordevel;
using Dordevel.UI;

public class HungarTutorial : TutorialController
{
    /// <summary>
    /// Final step of the first-run flow; a saved value at or above it means that flow is finished.
    /// </summary>
    public const int LastStep = 13;
    /// <summary>
    /// Shared flag for other code to read. It becomes TechnoWindow at step 14 and Premium at step
    /// 21, and returns to Default at steps 20 and 26.
    /// </summary>
    public static TutorialState State = TutorialState.Default;
    public enum Steps
    {
        SecondPurchases = LastStep
    }
    public enum TutorialState
    {
        Default,
        TechnoWindow,
        Premium
    }

    public HungarController HungarController;
    public AnimatedButton FightButton;
    public AnimatedButton GarageButton;
    public AnimatedButton TechnoButton;
    public AnimatedButton EquipButton;
    public AnimatedButton PaintButton;
    public AnimatedButton BackButton;
    public AnimatedButton ShopButton;

    public ElementAnimator MissionChooseScreenAnimator;
    public MissionChooseWindow MissionChooseScreen;
    public BasePopup PlayerNameAnimator;
    public GameObject FirstMissionCard;

    public Button PlayerInfoButton;
    public Button FuelButton;

    public TechnoWindow TechnoWindow;

    /// <summary>
    /// Highlight switched on together with the fight button whenever the tutorial asks for a
    /// battle.
    /// </summary>
    public GameObject ButtonLineWave;

    public ExperienceWindow ExperienceWindow;

    public GameObject PremiumButtonWave;
    public PremiumShopWindow PremiumWindow;
    public HungarBottomBar BottomBar;

    /// <summary>
    /// Loaded from the TutorContainer prefab the first time it is needed, in Init or PlaceLineWave.
    /// It holds the message popup, the shared LineWave, the hand and the get-tank popup.
    /// </summary>
    private HungarTutorialContainer container;
    /// <summary>
    /// Set only when Init decides the tutorial is active, and cleared in OnDestroy; GetStep and
    /// CheckUpdate reach the live tutorial through it.
    /// </summary>
    public static HungarTutorial instantiate = null;

    public HungarLeftBar HungarLeftBar;
    public HungarRightBar HungarRightBar;

    public static bool isActive { get; private set; }
    private Tween _messageTween;

    /// <summary>
    /// Step held back because the ExperienceWindow was open when it ran; -1 means none is waiting.
    /// </summary>
    private int waitExperienceStep = -1;

    public override void Init()
    {
        ButtonLineWave.SetActive(false);
        // Saved steps below 7 restart at 1, which reloads the Tutorial scene. For example, a saved
        // 9 resumes at 9 and a saved 4 restarts at 1. A saved 13 makes the tutorial inactive
        // unless NewWindowTutorStep returns 21.
        int tutorStep = SavePrefs.GetInt(TutorialName, 0);
        if (tutorStep < 7)
        {
            tutorStep = 1;
        }
        Active = tutorStep < LastStep;
        if (!Active)
        {
            int newWindowStep = NewWindowTutorStep();
            if (newWindowStep > 0)
            {
                tutorStep = newWindowStep;
                Active = true;
            }
        }
        isActive = Active;
        if (!Active) return;

        // An existing container is reused, so a second Init from CheckActiveOnLevelUp does not
        // spawn another.
        if (container == null) container = Instantiate(Resources.Load<GameObject>("Prefab/Hungar/TutorContainer")).GetComponent<HungarTutorialContainer>();
        container.Init();

        instantiate = this;
        // Assigned after the container is ready, because the step work in Action uses it.
        Step = tutorStep;
    }

    /// <summary>
    /// While active, replays a step that was parked because the ExperienceWindow was open. While
    /// inactive, reruns Init if the player now qualifies for a window lesson, for example on
    /// passing level 6 with no premium key saved.
    /// </summary>
    public void CheckActiveOnLevelUp()
    {
        if (Active)
        {
            if (waitExperienceStep >= 0)
            {
                Step = waitExperienceStep;
            }
        }
        else
        {
            if (NewWindowTutorStep() > 0)
            {
                Init();
            }
        }
    }

    /// <summary>
    /// Returns 21 to start the premium lesson once the level is above 6 and the premium key is
    /// absent. If RootChecker.IsRootedDevice is true, it instead saves that key and shows the top
    /// bar. Otherwise it returns -1. If the techno key is missing, it also places the line wave on
    /// the techno button and arms a one-shot OnShow that saves the key and hides the wave.
    /// </summary>
    private int NewWindowTutorStep()
    {

        if (StaticData.PlayerParams.Level > 6 && !SavePrefs.HasKey("PremiumTutorial_complete"))
        {
            if (RootChecker.IsRootedDevice())
            {
                SavePrefs.SetInt("PremiumTutorial_complete", 1);
                ScreenController.Show<HungarTopBar>();
            }
            else
            {
                return 21;
            }
        }


        if (!SavePrefs.HasKey("TechnoWindowTutorial_complete"))
        {
            var technoWindowAnimator = TechnoWindow.GetComponent<IElementAnimator>();
            if (technoWindowAnimator != null)
            {
                PlaceLineWave(TechnoButton.transform);
                technoWindowAnimator.OnShow = () =>
                {
                    SavePrefs.SetInt("TechnoWindowTutorial_complete", 1);
                    container.LineWave.SetActive(false);
                    // Clears itself so later openings of the techno window trigger nothing.
                    technoWindowAnimator.OnShow = null;
                    StaticData.Save();
                };
            }
        }

        return -1;
    }

    /// <summary>
    /// With the default false, all nine listed buttons, including player info and fuel, become
    /// non-interactive; passing true unlocks them all.
    /// </summary>
    private void LockButtons(bool active = false)
    {
        FightButton.interactable = active;
        GarageButton.interactable = active;
        TechnoButton.interactable = active;
        EquipButton.interactable = active;
        PaintButton.interactable = active;
        BackButton.interactable = active;
        ShopButton.interactable = active;
        PlayerInfoButton.interactable = active;
        FuelButton.interactable = active;
    }

    public override void Action()
    {
        SendAnalitic();
        // Cancels any delayed message left by the previous step so it cannot appear during this
        // one.
        if (_messageTween != null) _messageTween.Kill();
        switch (_step)
        {
            // Steps 0 and 1 leave the hangar for the separate Tutorial scene.
            case 0:
            case 1:
                StaticData.CurrentScene = "Tutorial";
                StaticController.LoadLevel.LoadScene();
                break;
            case 2:

                container.TutorialMessage.OnHide = () => { Step = 3; };
                container.TutorialMessage.Show(Localizator.s("HungarTutorial_message2"));
                Amplitude.Instance.logEvent("tutorial_ffa");
                break;
            case 3:
                FightButton.interactable = true;
                ButtonLineWave.SetActive(true);
                Amplitude.Instance.logEvent("tutorial_battel_button");
                Amplitude.Instance.logEvent("tutoral_ffa_rules");
                // Advances directly to 5, not 4.
                Step = 5;
                break;
            case 4:
                BackButton.interactable = false;
                MissionChooseScreen.HideQuadWaveSelect();
                container.TutorialMessage.OnHide = () => { Step = 5; };
                container.TutorialMessage.Show(Localizator.s("HungarTutorial_message3"));
                Amplitude.Instance.logEvent("tutoral_ffa_rules");
                break;
            case 5:
                Amplitude.Instance.logEvent("tutorial_map");
                break;
            case 6:
                // Steps 6, 9, 11 and LastStep write checkpoints. Because Init restarts anything
                // below 7 at 1, a saved 6 does not resume at 6.
                SavePrefs.SetInt(TutorialName, 6);
                break;
            case 7:
                LockButtons();
                // Steps 7, 10, 12, 14 and 21 share this pattern: if the ExperienceWindow is
                // showing, the step is parked in waitExperienceStep with buttons locked, and
                // CheckActiveOnLevelUp runs it again later.
                if (ExperienceWindow.isActive)
                {
                    waitExperienceStep = 7;
                    break;
                }
                waitExperienceStep = -1;
                ButtonLineWave.SetActive(false);
                container.TutorialMessage.OnHide = () => { Step = 8; };
                container.TutorialMessage.Show(Localizator.s("HungarTutorial_message2"));
                Amplitude.Instance.logEvent("tutorial_almost");
                break;
            case 8:
                FightButton.interactable = true;
                ButtonLineWave.SetActive(true);
                Amplitude.Instance.logEvent("tutorial_battle_button");
                break;
            case 9:
                LockButtons(false);
                FightButton.interactable = true;
                ButtonLineWave.SetActive(true);
                SavePrefs.SetInt(TutorialName, 9);
                break;
            case 10:
                LockButtons();
                if (ExperienceWindow.isActive)
                {
                    waitExperienceStep = 10;
                    break;
                }
                waitExperienceStep = -1;
                ButtonLineWave.SetActive(false);
                container.TutorialMessage.OnHide = () =>
                {
                    FightButton.interactable = true;
                    ButtonLineWave.SetActive(true);
                };
                container.TutorialMessage.Show(Localizator.s("HungarTutorial_message7"));
                Amplitude.Instance.logEvent("tutorial_battle_button_again");
                break;
            case 11:
                SavePrefs.SetInt(TutorialName, 11);
                break;
            case 12:
                LockButtons(); 
                if (ExperienceWindow.isActive)
                {
                    waitExperienceStep = 12;
                    break;
                }
                waitExperienceStep = -1;
                // Unlocks only after the ExperienceWindow check passes, so buttons stay locked
                // while the step is parked.
                LockButtons(true);
                container.TutorialMessage.OnHide = () => { Step = LastStep; };
                container.TutorialMessage.Show(Localizator.s("HungarTutorial_message6"));
                Amplitude.Instance.logEvent("tutorial_complete");
                break;
            case LastStep:
                SavePrefs.SetInt(TutorialName, LastStep);
                // Stores the deathmatch wins count at the moment of completion under
                // WinsAfterTutorial.
                SavePrefs.SetInt("WinsAfterTutorial", (int)PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.DeathMatchWon));
                Active = false;
                isActive = false;
                StaticData.PlayerParams.TankID = 7;
                // Tank 7 becomes the current tank. When the get-tank popup starts hiding, the tank
                // shop shows it and NewWindowTutorStep may place the techno-button wave.
                container.TutorialGetTank.OnStartHide = () =>
                {
                    HungarController.TankShopWindow.ShowCurrentTank();
                    NewWindowTutorStep();
                };
                container.TutorialGetTank.Show(TankParamsList.GetTank(7).Icon, Localizator.s(TankParamsList.GetTank(7).Name));
                ScreenController.Show<HungarTopBar>();
                BottomBar.Refresh();
                StaticData.Save();
                break;
            case 14:
                // Any nonzero technology entry in any row skips the lesson straight to completion
                // at 20; return also leaves both loops.
                for (int i = 0; i < StaticData.Technologies.Count; i++)
                {
                    for (int j = 0; j < StaticData.Technologies[i].Length; j++)
                    {
                        if (StaticData.Technologies[i][j] > 0)
                        {
                            Step = 20;
                            return;
                        }
                    }
                }
                State = TutorialState.TechnoWindow;
                LockButtons();
                if (ExperienceWindow.isActive)
                {
                    waitExperienceStep = 14;
                    break;
                }
                waitExperienceStep = -1;
                ButtonLineWave.SetActive(false);
                container.LineWave.SetActive(false);
                container.TutorialMessage.OnHide = () => { Step = 15; };
                container.TutorialMessage.Show(Localizator.s("TechnoWindowTutorial_message0"));
                break;
            case 15:
                TechnoButton.interactable = true;
                PlaceLineWave(TechnoButton.transform);
                break;
            case 16:
                BackButton.interactable = false;
                container.LineWave.SetActive(false);
                // Picks up from the current delivery state. A non-null TechnologyDelivery goes to
                // 17, a non-empty TechnologiesDelivered goes to 18, and a nonzero Tower entry for
                // the current TankID goes to 19.
                if (StaticData.TechnologyDelivery != null)
                {
                    Step = 17;
                    break;
                }
                if (StaticData.TechnologiesDelivered.Count > 0)
                {
                    Step = 18;
                    break;
                }
                // First throws if no technology has type Tower.
                var techno = TechnologiesList.Instance.Technologies.First(x => x.TechnoType == Technology.Type.Tower);
                if (StaticData.Technologies[StaticData.PlayerParams.TankID][techno.ID] > 0)
                {
                    Step = 19;
                    break;
                }

                // The saved key makes the 1000 money grant happen once, even if step 16 is entered
                // again.
                if (!SavePrefs.HasKey("TechnoWindowTutorial_money"))
                {
                    PlayerInfo.Add(PlayerInfo.Param.Money, 1000);
                    SavePrefs.SetInt("TechnoWindowTutorial_money", 1);
                }

                container.LineWave.SetActive(false);
                container.TutorialMessage.OnHide = null;
                // Kept in _messageTween so the next Action call can cancel the message before its
                // 1.5 s delay ends.
                _messageTween = DOVirtual.DelayedCall(1.5f, () =>
                {
                    container.TutorialMessage.Show(Localizator.s("TechnoWindowTutorial_message1"));
                    container.LineWave.SetActive(true);
                });
                break;
            case 17:
                if (StaticData.TechnologyDelivery == null)
                {
                    Step = 18;
                    break;
                }
                container.TutorialMessage.OnHide = null;
                // The crystal grant and the coin animation happen only the first time. The
                // animation flies from the message to the shop button and plays a sound on
                // arrival. Later visits just show the message after a 0.3 s delay.
                if (!SavePrefs.HasKey("TechnoWindowTutorial_crystal"))
                {
                    PlayerInfo.Add(PlayerInfo.Param.PremiumMoney, 1);
                    SavePrefs.SetInt("TechnoWindowTutorial_crystal", 1);
                    _messageTween = DOVirtual.DelayedCall(0.5f, () =>
                    {
                        container.TutorialMessage.Show(Localizator.s("TechnoWindowTutorial_message2"));
                        MoneyMoveToAnimation.MoveToStatic(PlayerInfo.Param.PremiumMoney, container.TutorialMessage.transform.position, ShopButton.transform.position, () => { SoundManager.Play("LevelResourcePickedUp"); });
                    });
                }
                else
                {
                    _messageTween = DOVirtual.DelayedCall(0.3f, () =>
                    {
                        container.TutorialMessage.Show(Localizator.s("TechnoWindowTutorial_message2"));
                    });
                }
                break;
            case 18:
                if (StaticData.TechnologiesDelivered.Count == 0)
                {
                    Step = 19;
                    break;
                }
                container.TutorialMessage.OnHide = null;
                _messageTween = DOVirtual.DelayedCall(0.3f, () =>
                {
                    container.TutorialMessage.Show(Localizator.s("TechnoWindowTutorial_message3"));
                });
                break;
            case 19:
                container.LineWave.SetActive(false);
                container.TutorialMessage.OnHide = null;
                Step = 20;
                _messageTween = DOVirtual.DelayedCall(0.3f, () =>
                {
                    container.TutorialMessage.Show(Localizator.s("TechnoWindowTutorial_message4"));
                });
                if (TechnoWindow.isActiveAndEnabled)
                {
                    TechnoWindow.Show(null);
                    TechnoWindow.Refresh(Technology.Type.Tower);
                }

                break;
            case 20:
                SavePrefs.SetInt("TechnoWindowTutorial_complete", 1);
                Active = false;
                isActive = false;
                State = TutorialState.Default;
                LockButtons(true);
                StaticData.Save();
                break;

            case 21:
                // Premium players skip straight to 26, which only records completion.
                if (StaticData.IsPremium)
                {
                    Step = 26;
                    break;
                }
                State = TutorialState.Premium;
                HungarRightBar.InstantHide();
                LockButtons();

                ScreenController.Show<HungarTopBar>();
                if (ExperienceWindow.isActive)
                {
                    waitExperienceStep = 21;
                    break;
                }
                waitExperienceStep = -1;
                container.LineWave.SetActive(false);
                ButtonLineWave.SetActive(false);
                container.TutorialMessage.OnHide = () => { Step = 22; };
                container.TutorialMessage.Show(Localizator.s("PremiumTutorial_message0"));
                break;

            case 22:
                HungarLeftBar.Refresh();
                HungarRightBar.InstantHide();
                container.TutorialMessage.OnHide = null;
                PremiumButtonWave.SetActive(true);
                // OnHide stays armed through steps 23 and 24 until step 25 clears it. Closing the
                // premium window at any point before purchase therefore returns to this prompt and
                // its button wave.
                PremiumWindow.GetComponent<IElementAnimator>().OnShow = () => { Step = 23; };
                PremiumWindow.GetComponent<IElementAnimator>().OnHide = () => { Step = 22; };
                break;

            case 23:
                PremiumButtonWave.SetActive(false);
                PremiumWindow.GetComponent<IElementAnimator>().OnShow = null;
                container.TutorialMessage.OnHide = () => { Step = 24; };
                container.TutorialMessage.Show(Localizator.s("PremiumTutorial_message1"));
                break;

            case 24:
                container.TutorialMessage.OnHide = null;
                // Step 24 waits here; Update moves it to 25 once StaticData.IsPremium turns true.
                PremiumWindow.ShowTutorWave(true);
                break;

            case 25:
                PremiumWindow.ShowTutorWave(false);
                container.TutorialMessage.OnHide = () => { Step = 26; };
                container.TutorialMessage.Show(Localizator.s("PremiumTutorial_message2"));
                PremiumWindow.GetComponent<IElementAnimator>().OnHide = null;
                break;

            case 26:
                SavePrefs.SetInt("PremiumTutorial_complete", 1);
                // Skipped when the window is not shown, such as when step 21 jumps here for a
                // premium player.
                if (PremiumWindow.isActiveAndEnabled) PremiumWindow.Show(null);
                container.TutorialMessage.OnHide = null;
                Active = false;
                isActive = false;
                State = TutorialState.Default;
                LockButtons(true);
                ScreenController.Show<HungarTopBar>();
                StaticData.Save();
                break;
        }
    }

    /// <summary>
    /// Moves the single shared LineWave under target so it follows it, centred at local zero and
    /// rotated by angle around Z. A default zero scale means Vector3.one. The container is created
    /// here because Init calls NewWindowTutorStep before creating it.
    /// </summary>
    private void PlaceLineWave(Transform target, float angle = 0, Vector3 scale = default (Vector3))
    {
        if (container == null)
        {
            container = Instantiate(Resources.Load<GameObject>("Prefab/Hungar/TutorContainer")).GetComponent<HungarTutorialContainer>();
            container.Init();
        }
        if(scale == default(Vector3)) scale = Vector3.one;
        container.LineWave.transform.parent = target;
        container.LineWave.transform.localPosition = Vector3.zero;
        container.LineWave.transform.localScale = scale;
        container.LineWave.transform.localEulerAngles = new Vector3(0, 0, angle);
        container.LineWave.SetActive(true);
    }

    /// <summary>
    /// Stretches the message's RectTransform to the target rect's size and moves it to the target's
    /// position. It then shows the message with the given text, or with no text when the text is
    /// null or empty.
    /// </summary>
    public static void ShowWaveAnitationSize(TutorialMessage message, GameObject canvasTarget, string messageText = "")
    {
        var target = canvasTarget.GetComponent<RectTransform>();
        var waveAnimation = message.GetComponent<RectTransform>();
        waveAnimation.sizeDelta = new Vector2(target.rect.width, target.rect.height);
        waveAnimation.position = target.position;
        if (string.IsNullOrEmpty(messageText))
        {
            message.Show();
        }
        else
        {
            message.Show(messageText);
        }
    }

    /// <summary>
    /// Reschedules itself every 10 seconds through _messageTween, killing any pending tween first.
    /// </summary>
    private void TryShowMessage()
    {
        if (_messageTween != null) _messageTween.Kill();
        _messageTween = DOVirtual.DelayedCall(10, TryShowMessage);
    }

    /// <summary>
    /// Puts the hand at a world position, rotated by angle around Z, and cancels any pending
    /// delayed message.
    /// </summary>
    private void TryShowHand(Vector3 position, float angle = 0)
    {
        container.Hand.transform.localEulerAngles = new Vector3(0, 0, angle);
        container.Hand.transform.position = position;
        container.Hand.Show();
        if (_messageTween != null) _messageTween.Kill();
    }

    /// <summary>
    /// Polls for steps that wait on game data rather than callbacks. Step 15 waits for the techno
    /// window to open, steps 16 to 18 follow the technology delivery, and step 24 waits for
    /// premium.
    /// </summary>
    private void Update()
    {
        if (!Active) return;
        switch (_step)
        {
            case 15:
                if (TechnoWindow.isActiveAndEnabled)
                {
                    Step = 16;
                }
                break;
            case 16:
                if (StaticData.TechnologyDelivery != null)
                {
                    Step = 17;
                }
                break;
            case 17:
                if (StaticData.TechnologyDelivery == null)
                {
                    Step = 18;
                }
                break;
            case 18:
                if (StaticData.TechnologiesDelivered.Count == 0)
                {
                    Step = 19;
                }
                break;
            case 24:
                if (StaticData.IsPremium)
                {
                    Step = 25;
                }
                break;
        }
    }

    private void OnDestroy()
    {
        if (_messageTween != null) _messageTween.Kill();
        instantiate = null;
        isActive = false;
    }

    /// <summary>
    /// Without a live tutorial, this reads the saved HungarTutorial value instead.
    /// </summary>
    public static int GetStep()
    {
        if (instantiate != null)
        {
            return instantiate.Step;
        }
        else
        {
            return SavePrefs.GetInt("HungarTutorial");
        }
    }

    /// <summary>
    /// Lets other code run the same polling at once instead of waiting for the next frame.
    /// </summary>
    public static void CheckUpdate()
    {
        if (instantiate != null)
        {
            instantiate.Update();
        }
    }
}

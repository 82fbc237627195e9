/*
 * Pause menu kept as a lazily found or created singleton. The static Show stores the game
 * controller that Retry and Home later call, opens the window and logs "open_pause". Retry hides
 * the menu and restarts the level, Play only hides it, and Home sends quit analytics and medal
 * stats before calling Hungar.
 */
using UnityEngine;
using UnityEngine.UI;

using System;


public class PauseWindow : ElementAnimator
{
    private static PauseWindow instance;

    private static GameController _gameController;

    public GameObject TestObject;
    [SerializeField]
    private Text testBotParams;    

    public Text HeadTextl;
    /// <summary>
    /// Reports false when no instance exists, so callers can query it before the window has been
    /// created.
    /// </summary>
    public static bool IsActive
    {
        get
        {
            if (instance == null)
            {
                return false;
            }
            else
            {
                return instance._active;
            }
        }
    }
    private void Awake()
    {
        instance = this;
        Init(false);
        TestObject.SetActive(false);
        testBotParams.transform.parent.gameObject.SetActive(false);
    }

    private static void CheckInstance()
    {
        if (instance == null)
        {
            GenerateWindow();
        }
    }

    private static void GenerateWindow()
    {
        instance = FindObjectOfType<PauseWindow>();
        if (instance == null)
        {
            instance = Instantiate(Resources.Load("Prefab/Game/Windows/PauseWindow") as GameObject).GetComponent<PauseWindow>();
        }
    }

    private void OnDestroy()
    {
        instance = null;
    }

    /// <summary>
    /// Calls through the instance directly, so the window must already exist.
    /// </summary>
    public static void Hide()
    {
        instance.Hide(null);
    }
    public override void Hide(Action onHideCallback)
    {
        base.Hide(onHideCallback);
    }

    public static void Show(GameController gameController)
    {
        CheckInstance();
        _gameController = gameController;
        instance.ShowWindow();
    }
    private void ShowWindow()
    {
        base.Show();
        Amplitude.Instance.logEvent("open_pause");
    }

    public void Retry()
    {
        Hide();
        _gameController.StartLevel();
    }

    public void Play()
    {
        Hide();
    }

    public void Home()
    {
        FightMedals.SendBattleAnalitic("quit");
        FightMedals.WriteMedalsToStat();
        _gameController.Hungar();
    }

    /// <summary>
    /// The quality window receives ShowWindow as its callback, which shows this window again and
    /// logs another "open_pause". Meanwhile this object is deactivated.
    /// </summary>
    public void ShowQuality()
    {
        QualityWindow.Show(ShowWindow);
        gameObject.SetActive(false);
    }
    public void TestLose()
    {
    }
    public void TestWon()
    {
    }
    public void TestExp(float exp)
    {
    
    }
}

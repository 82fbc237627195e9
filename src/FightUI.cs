/*
 * Builds and drives the battle HUD for the player's machine. Init wires the TankController to the
 * movement stick and camera, binds each shot button to a weapon slot of the WeaponController, and
 * starts the deathmatch statistics and timer. FixedUpdate does nothing until Init has set the
 * initialized flag. SetWeaponCursor manages a pool of cursor objects: _weaponCursorList holds the
 * free ones and _weaponCursors maps each tracked target transform to the cursor in use.
 * PlayerReInit hands the cursors back to that pool and rewires the health bar for a respawned
 * machine.
 */
using System.Collections.Generic;
using DG.Tweening;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Object = System.Object;

public class FightUI : MonoBehaviour
{
    public PersMove MoveControl;
    public TankCameraControll CameraControll;

    public Transform WeaponCursorParent;
    
    public AutoTargetController AutoTargetController;
    
    public ShotButton NormalShot;
    public ShotButton SpecialShot;
    public ShotButton ActionButton;

    public WarningMessage WarningMessage;
    public HitWarning HitWarning;

    public TankRecover TankRecover;

    public AutotargetSupport AutotargetSupport;

    public TutorialMessage MissionMessage;
    public TopPanel TopPanel;
    public BinocularsPanel BinocularsPanel;
    public WeaponCursorReload WeaponCursorReload;
	public TargetDamage TargetDamage;

    private TankController _mechController;
    private WeaponController _weaponController;

    private Dictionary<Transform, WeaponCursorObject> _weaponCursors;
    private List<WeaponCursorObject> _weaponCursorList;

    private Camera _camera;

    private WorldController _worldController;

    public UnityEngine.CanvasGroup FadeCanvasGroup;

    public void Init(WorldController worldController, Transform cameraTransform)
    {
        // Moves TopPanel's grandparent, with everything under it, to the scene root, so it no
        // longer follows this object's hierarchy.
        TopPanel.transform.parent.parent = null;
        // Alpha is reset to 0 before the one-second fade, so the HUD fades in from invisible on
        // every Init, even if it was still visible.
        FadeCanvasGroup.alpha = 0;
        FadeCanvasGroup.DOFade(1f,1f);
        
        MoveControl.Reset();

        // The statistics button is initialised hidden and shown at once only outside the polygon
        // tutorial.
        StatisticsButton.Init(false);
        if (!PolygonTutorial.isActive)
        {
            StatisticsButton.InstantShow();
        }
        
        gameObject.SetActive(true);
        _worldController = worldController;

        // Creates an EventSystem if the scene has none, so the buttons set up below can receive
        // input.
        CheckEventSystem();
        WeaponCursorReload.gameObject.SetActive(false);
        
        // The map of cursors in use starts empty, and every WeaponCursorObject found under
        // WeaponCursorParent goes into the free list.
        _weaponCursors = new Dictionary<Transform, WeaponCursorObject>();
        _weaponCursorList = Utils.GetListOf<WeaponCursorObject>(WeaponCursorParent, true);

        for (int i = 0; i < _weaponCursorList.Count; i++)
        {
            _weaponCursorList[i].Init(this);
        }

        _weaponController = WorldController.PlayerMachine.GetComponent<WeaponController>();
        _camera = cameraTransform.GetComponentInChildren<Camera>();
        HitWarning.Init(_camera.transform);

        WarningMessage.Hide();
        
        FightMessages.Clear();
        FightMedals.Clear();

        // Invoke looks the method up by its string name, so renaming SendFpsAnalitics would make
        // this call fail silently. It runs once, ten seconds after Init.
        Invoke("SendFpsAnalitics", 10f);

        _mechController = WorldController.PlayerMachine.GetComponent<TankController>();
	    _mechController.PlayerParams = StaticData.PlayerParams;
        // Direction is passed as a lambda, so the controller reads the stick's current value
        // whenever it asks, not a value copied at Init.
        _mechController.Init(this, () => { return MoveControl.Direction; }, CameraControll, GameController.BonusManager, 1f);

        CameraControll.Init(_mechController, AutoTargetController, cameraTransform);
        CameraControll.gameObject.SetActive(true);

        _mechController.OnHealthChange.AddListener(val=>TopPanel.HealthBar.fillAmount = val);
        // The listener only reacts to later changes, so the current health is copied into the bar
        // once here.
        TopPanel.HealthBar.fillAmount = _mechController.health;
        TopPanel.Name.text = _mechController.Name;
        
        TankRecover.Init(_mechController.rigidbody, MoveControl, _worldController.StartPosition, CameraControll);

        // The base autotarget range of 300 is scaled by the machinegun distance bonus. For
        // example, a bonus of 1.2 gives 360.
        AutoTargetController.SetTargettingTransform(CameraControll.CameraTransform, 300 * GameController.BonusManager.GetBonus(Bonus.BonusType.Tank_AutotargetDistance, Weapon.WeaponPlace.Machinegun));
        AutoTargetController.ResetTarget();

        AutotargetSupport.Init(AutoTargetController, CameraControll);
        TargetDamage.Init();
        
        // Each weapon slot that holds a weapon gets its button bound to that slot's delay and fire
        // calls. An empty slot hides its button.
        if (_weaponController.CurrentWeapons[Weapon.WeaponPlace.Machinegun] != null)
        {
            NormalShot.ShowReload = false;
            NormalShot.gameObject.SetActive(true);
            NormalShot.Init(() => { return _weaponController.ShotDelay(Weapon.WeaponPlace.Machinegun); },
                () => { _weaponController.ShotMachinegun(1f); },
                _weaponController.CurrentWeapons[Weapon.WeaponPlace.Machinegun].ButtonIcon,
                CameraControll.CorrectCameraByShootingButton);
        }
        else
        {
            NormalShot.gameObject.SetActive(false);
        }

        if (_weaponController.CurrentWeapons[Weapon.WeaponPlace.SpecialGun] != null)
        {
            SpecialShot.ShowReload = false;
            SpecialShot.gameObject.SetActive(true);
            // BonusDamage and ZoomIsActive are evaluated inside the lambda, so each special shot
            // uses the zoom at the moment of firing.
            SpecialShot.Init(() => { return _weaponController.ShotDelay(Weapon.WeaponPlace.SpecialGun); },
                () => { _weaponController.ShotSpecial(BonusDamage(), CameraControll.ZoomIsActive); },
                _weaponController.CurrentWeapons[Weapon.WeaponPlace.SpecialGun].ButtonIcon,
                CameraControll.CorrectCameraByShootingButton);
        }
        else
        {
            SpecialShot.gameObject.SetActive(false);
        }

        if (_weaponController.CurrentWeapons[Weapon.WeaponPlace.Action] != null)
        {
            ActionButton.ShowReload = false;
            ActionButton.gameObject.SetActive(true);
            ActionButton.Init(() => { return _weaponController.ShotDelay(Weapon.WeaponPlace.Action); }, () => { _weaponController.SpecialAction(); },
                _weaponController.CurrentWeapons[Weapon.WeaponPlace.Action].ButtonIcon, CameraControll.CorrectCameraByShootingButton);
        }
        else
        {
            ActionButton.gameObject.SetActive(false);
        }
        TopPanel.Init(false);
        // The panel is hidden instantly before Show, so it always starts from the hidden state.
        TopPanel.InstantHide();
        TopPanel.Show();

        BinocularsPanel.Init(() => _mechController.health, () => _weaponController.ShotDelay(Weapon.WeaponPlace.SpecialGun), _weaponController.CurrentWeapons[Weapon.WeaponPlace.SpecialGun]);
        BinocularsPanel.InstantHide();

        var missionType = MissionData.Missions[StaticData.CurrentMission].Type;
        switch (missionType)
        {
            case Mission.MissionType.Deathmatch:
                // There is one slot per duelist plus one for the player, who takes the last slot.
                // For example, 3 duelists give 4 entries with the player at index 3.
                MapActiveObject[] players = new MapActiveObject[WorldController.TankDuelistList.Count + 1];
                for (int i = 0; i < WorldController.TankDuelistList.Count; i++)
                {
                    players[i] = WorldController.TankDuelistList[i].MapActiveObject;
                }
                players[players.Length - 1] = WorldController.PlayerMachine;
                DeathmatchStatistics.Init(players, GameController.instance);

                if (!PolygonTutorial.isActive)
                {
                    Debug.Log("Timer Start");
                    // Deathmatch rounds last 180 seconds and then end the game, except during the
                    // tutorial.
                    TopPanel.StartTimer(180, () => GameController.instance.GameOver(string.Empty));
                }
                break;
        }

        // In the tutorial, the movement field, both shot buttons, binoculars and statistics are
        // hidden and pause is disabled. This overrides what the weapon setup above turned on.
        if (PolygonTutorial.isActive)
        {
            MoveControlField.gameObject.SetActive(false);
            SpecialShot.gameObject.SetActive(false);
            NormalShot.gameObject.SetActive(false);
            BinocularsButton.gameObject.SetActive(false);
            StatisticsButton.InstantHide();
            PauseButton.interactable = false;
        }
        
        UpperIndicatorScore.Init();

        // Set near the end so FixedUpdate stays idle until every reference above is assigned.
        initialized = true;

        BattleLog.gameObject.SetActive(false);
    }
    
    /// <summary>
    /// Damage grows by 0.75 for each zoom step above 1: 1 + (zoom - 1) / 2 * 1.5. For example, zoom
    /// 3 gives 2.5 and zoom 1 gives 1. A zoom below 1 is clamped to 1, so zooming never lowers
    /// damage.
    /// </summary>
    private float BonusDamage()
    {
        var bonusDamage = 1 + (CameraControll.CameraZoom - 1) / 2f * 1.5f;
        if (bonusDamage < 1f)
        {
            bonusDamage = 1f;
        }

        return bonusDamage;
    }

    /// <summary>
    /// Binoculars mode swaps the top panel for the binoculars panel and hides the reload indicator.
    /// Leaving the mode restores both.
    /// </summary>
    public void ShowBinoculars(bool show)
    {
        if (show)
        {
            TopPanel.Hide();
            BinocularsPanel.Show();
            WeaponCursorReload.Hide();
        }
        else
        {
            TopPanel.Show();
            BinocularsPanel.Hide();
            WeaponCursorReload.Show();
        }
    }

    public void PlayerReInit()
    {
        // The keys are copied with ToArray because SetWeaponCursor removes entries from
        // _weaponCursors, and changing a Dictionary while enumerating it throws. The cursor on the
        // camera transform is kept.
        var cursors =
            _weaponCursors.Keys.Where(cursor => cursor != CameraControll.CameraTransform).ToArray();


        for (int i = 0; i < cursors.Length; i++)
        {
            // Calling with no sprite releases the cursor back to the free list.
            SetWeaponCursor(cursors[i]);
        }

        // Rebinds the respawned machine to the same input, camera and bonuses, and copies its
        // health into the bar as Init does.
        _mechController.Init(this, () => { return MoveControl.Direction; }, CameraControll, GameController.BonusManager, 1f);
        _mechController.OnHealthChange.AddListener(val => TopPanel.HealthBar.fillAmount = val);
        TopPanel.HealthBar.fillAmount = _mechController.health;

        ShowBinoculars(false);
    }

    

    /// <summary>
    /// Creates a root-level object carrying the FPSAnalitics component.
    /// </summary>
    private void SendFpsAnalitics()
    {
        var go = new GameObject("FPSAnalitics");
        go.AddComponent<FPSAnalitics>();
        go.transform.parent = null;
    }

    /// <summary>
    /// Has three cases. A known target with a sprite is redrawn. A known target with a null sprite
    /// has its cursor hidden, returned to the free list and unmapped. An unknown target takes the
    /// first free cursor, and indexing [0] throws when none are left. The default color is new
    /// Color(), which is transparent black.
    /// </summary>
    public void SetWeaponCursor(Transform targetTransform, Sprite sprite = null, Color color = new Color(), Weapon.WeaponPlace place = Weapon.WeaponPlace.Machinegun)
    {
        if (_weaponCursors.ContainsKey(targetTransform))
        {
            if (sprite != null)
            {
                _weaponCursors[targetTransform].Show(targetTransform, sprite, color);

                // A special-gun cursor also becomes the anchor of the reload indicator, which
                // reads the special gun's shot delay.
                if (place == Weapon.WeaponPlace.SpecialGun)
                {
                    WeaponCursorReload.Init(_weaponCursors[targetTransform].transform, () => { return _weaponController.ShotDelay(Weapon.WeaponPlace.SpecialGun); });
                }
            }
            else
            {
                _weaponCursorList.Add(_weaponCursors[targetTransform]);
                _weaponCursors[targetTransform].Hide();
                _weaponCursors.Remove(targetTransform);
            }
        }
        else
        {
            _weaponCursorList[0].Show(targetTransform, sprite, color);
            _weaponCursors.Add(targetTransform, _weaponCursorList[0]);
            _weaponCursorList.RemoveAt(0);

            if (place == Weapon.WeaponPlace.SpecialGun)
            {
                WeaponCursorReload.Init(_weaponCursors[targetTransform].transform, () => { return _weaponController.ShotDelay(Weapon.WeaponPlace.SpecialGun); });
            }
        }
    }

    private bool initialized = false;
    private void FixedUpdate()
    {
        if (!initialized)
        {
            return;
        }

        UpdateCursors();
    }

    void UpdateCursors()
    {
        
    }

    /// <summary>
    /// Переводит мировые три координаты в координаты двухмерного экрана.
    /// </summary>
    public Vector2 GetScreenPosition(Vector3 position)
    {
        // WorldToScreenPoint gives pixels, with z as the distance in front of the camera.
        Vector3 screenPosition = _camera.WorldToScreenPoint(position);

        // A negative z means the point is behind the camera. Returning (-100, -100) places it off
        // screen, where it would otherwise appear mirrored.
        if (screenPosition.z < 0)
        {
            return -100 * Vector2.one;
        }

        // Dividing by this object's scale turns pixels into canvas units. For example, pixel x 800
        // at scale 2 gives 400.
        float x = screenPosition.x / transform.localScale.x;
        float y = screenPosition.y / transform.localScale.y;
        return new Vector2(x, y);
    }

    public void PauseShow()
    {
        // The pause window opens only while a game is running.
        if (GameController.isGame)
        {
            PauseWindow.Show(_worldController.GameController);
            
        }
    }

    void CheckEventSystem()
    {
        // The new EventSystem, with a StandaloneInputModule, is placed under this object's
        // grandparent.
        if (FindObjectOfType<UnityEngine.EventSystems.EventSystem>() == null)
        {
            GameObject go =
                new GameObject("eventSystem");
            go.transform.parent = transform.parent.parent;
            go.AddComponent<UnityEngine.EventSystems.EventSystem>();
            go.AddComponent<UnityEngine.EventSystems.StandaloneInputModule>();
        }
    }

    public void ShowStatistics()
    {
        DeathmatchStatistics.ShowInfo();
        // Logs the scoreboard opening to Amplitude.
        Amplitude.Instance.logEvent("open_scoreboard_by_button");
    }

    public void Hide()
    {
        // SetUpdate(true) runs the fade on unscaled time, so it still finishes when Time.timeScale
        // is 0.
        FadeCanvasGroup.DOFade(0,1f).SetUpdate(true);
    }
	public BattleLog BattleLog;
	public UpperIndicatorScore UpperIndicatorScore;
    
	public Button PauseButton;
    public EasyHideAnimator StatisticsButton;
    public RectTransform MoveControlField;
    public GameObject BinocularsButton;
}

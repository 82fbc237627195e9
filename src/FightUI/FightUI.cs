/*
 * Sets up and runs the in-fight HUD for the player's tank. Init must run once before anything
 * else: it wires the tank controller, camera, targeting, weapon buttons, top panel, binoculars,
 * statistics and match timer together, then sets _initialized so FixedUpdate starts working.
 * Weapon cursors come from a pool: _weaponCursorList holds the free cursor objects, and
 * _weaponCursors maps each fire-point transform to the cursor assigned to it. Other HUD classes
 * reach the HUD root through the static MainTransform, which is the parent of the static instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace FightUI
{
	public class FightUI : MonoBehaviour
	{		
		public PersMove MoveControl;
        public TankCameraControll CameraControll;
		public Transform WeaponCursorParent;
		public AutoTargetController AutoTargetController;
		public ShotButton MachinegunShot;
		public ShotButton SpecialShot;
		public ShotButton ActionButton;
		public TankRecover TankRecover;
		public AutotargetSupport AutotargetSupport;
		public TopPanel TopPanel;
		public BinocularsPanel BinocularsPanel;
		public TargetDamage TargetDamage;
		public CanvasGroup FadeCanvasGroup;
		public RectTransform MoveControlField;
		public GameObject BinocularsButton;
		public UpperIndicatorScore UpperIndicatorScore;
		public Button PauseButton;
		public EasyHideAnimator StatisticsButton;

		TankController _mechController;
		WeaponController _weaponController;
		Dictionary<Transform, WeaponCursorObject> _weaponCursors;
		List<WeaponCursorObject> _weaponCursorList;
		Camera _camera;

		private WorldController _worldController;
			
		private bool _initialized;

		/// <summary>
		/// Parent of the static instance's transform, or null while no instance is set; HitWarning
		/// and MissionMessage attach their prefabs here.
		/// </summary>
		public static Transform MainTransform
		{
			get
			{
				if (instance != null)
					return instance.transform.parent;

				return null;
			}
		}

		static FightUI instance;

		public void Init(WorldController worldController, Transform cameraTransform)
		{	
			// Moves the top panel's parent to the scene root, so it no longer follows this
			// object's hierarchy.
			TopPanel.transform.parent.SetParent(null);

			// Starts fully transparent and fades to opaque over one second.
			FadeCanvasGroup.alpha = 0;
			FadeCanvasGroup.DOFade(1, 1);

			MoveControl.Reset();
			StatisticsButton.Init(false);
			// Outside the polygon tutorial the statistics button appears at once; inside it, the
			// button stays hidden (see also the tutorial block near the end).
			if (!PolygonTutorial.isActive)
				StatisticsButton.InstantShow();

			gameObject.SetActive(true);

			_worldController = worldController;
			CheckEventSystem();

			_weaponCursors = new Dictionary<Transform, WeaponCursorObject>();
			// These cursor objects form the free pool that SetWeaponCursor takes from and returns
			// to; each one is given a reference to this HUD.
			_weaponCursorList = WeaponCursorParent.GetListOf<WeaponCursorObject>(true);
			for (int i = 0; i < _weaponCursorList.Count; i++)
			{
				_weaponCursorList[i].Init(this);
			}

			_weaponController = WorldController.PlayerMachine.GetComponent<WeaponController>();
			_camera = cameraTransform.GetComponentInChildren<Camera>();

			//registration
			FightMessages.Clear();
			FightMedals.Clear();

			// Creates the FPS analytics object after a 10-second delay.
			Invoke("SendFpsAnalitics", 10);

			//get components
			_mechController = WorldController.PlayerMachine.GetComponent<TankController>();

			var playerParams = StaticData.PlayerParams;

			_mechController.PlayerParams = playerParams;
			// Direction is passed as a delegate, so the controller reads the joystick's current
			// value each time it asks, not a copy taken at init.
			_mechController.Init(
				playerParams,
				StaticData.Technologies[playerParams.TankID],
				() => MoveControl.Direction);		

			// The camera reports sniper-mode changes through this callback, which forwards them
			// straight to the weapon controller.
			CameraControll.Init(_mechController, AutoTargetController, cameraTransform, (state) => { _weaponController.SniperState = state; });
						
			CameraControll.gameObject.SetActive(true);

			_mechController.OnHealthChange.AddListener(val => TopPanel.HealthBar.fillAmount = val);	
			// The listener only covers later changes, so the bar is also set from the current
			// health here.
			TopPanel.HealthBar.fillAmount = _mechController.health;
			TopPanel.Name.text = _mechController.Name;

			TankRecover.Init(_mechController.rigidbody, MoveControl, _worldController.StartPosition, CameraControll);

			AutoTargetController.SetTargettingTransform(CameraControll.CameraTransform, 300);
			AutoTargetController.ResetTarget();

			AutotargetSupport.Init(AutoTargetController, CameraControll);

			TargetDamage.Init();

			//button to shot
			if (_weaponController.CurrentWeapons.ContainsKey(Weapon.WeaponPlace.Machinegun))
			{
				MachinegunShot.ShowReload = _weaponController.CurrentWeapons[Weapon.WeaponPlace.Machinegun].Weapon.ShowButtonDelay;

				MachinegunShot.gameObject.SetActive(true);
				MachinegunShot.Init(
					() => _weaponController.ShotDelay(Weapon.WeaponPlace.Machinegun),
					() => _weaponController.ShotMachinegun(),
					_weaponController.CurrentWeapons[Weapon.WeaponPlace.Machinegun].Weapon.ButtonIcon,
					(pos) => CameraControll.CorrectCameraByShootingButton(pos));
				SetWeaponCursor(_weaponController.CurrentWeapons[Weapon.WeaponPlace.Machinegun].WeaponObject.FirePoint, _weaponController.CurrentWeapons[Weapon.WeaponPlace.Machinegun].Weapon.CursorIcon, new Color(0.2f, 1f, 0, 0.772f), Weapon.WeaponPlace.Machinegun);
			}
			else
			{			
				MachinegunShot.gameObject.SetActive(false);
			}

			if (_weaponController.CurrentWeapons.ContainsKey(Weapon.WeaponPlace.SpecialGun))
			{
				SpecialShot.ShowReload = _weaponController.CurrentWeapons[Weapon.WeaponPlace.SpecialGun].Weapon.ShowButtonDelay;

				SpecialShot.gameObject.SetActive(true);
				SpecialShot.Init(
					() => _weaponController.ShotDelay(Weapon.WeaponPlace.SpecialGun),
					() => _weaponController.ShotSpecial(),
					_weaponController.CurrentWeapons[Weapon.WeaponPlace.SpecialGun].Weapon.ButtonIcon,
					(pos) => CameraControll.CorrectCameraByShootingButton(pos));
				SetWeaponCursor(_weaponController.CurrentWeapons[Weapon.WeaponPlace.SpecialGun].WeaponObject.FirePoint, _weaponController.CurrentWeapons[Weapon.WeaponPlace.SpecialGun].Weapon.CursorIcon, new Color(0.2f, 1f, 0, 0.772f), Weapon.WeaponPlace.SpecialGun);
			}
			else
			{				
				SpecialShot.gameObject.SetActive(false);
			}

			if (_weaponController.CurrentWeapons.ContainsKey(Weapon.WeaponPlace.Action))
			{
				ActionButton.ShowReload = _weaponController.CurrentWeapons[Weapon.WeaponPlace.Action].Weapon.ShowButtonDelay;

				ActionButton.gameObject.SetActive(true);
				ActionButton.Init(
					() => _weaponController.ShotDelay(Weapon.WeaponPlace.Action),
					() => _weaponController.SpecialAction(),
					_weaponController.CurrentWeapons[Weapon.WeaponPlace.Action].Weapon.ButtonIcon,
					(pos) => CameraControll.CorrectCameraByShootingButton(pos));
				SetWeaponCursor(_weaponController.CurrentWeapons[Weapon.WeaponPlace.Action].WeaponObject.FirePoint, _weaponController.CurrentWeapons[Weapon.WeaponPlace.Action].Weapon.CursorIcon, new Color(0.2f, 1f, 0, 0.772f), Weapon.WeaponPlace.Action);

			}
			else
			{				
				ActionButton.gameObject.SetActive(false);
			}

			// Hiding first and then calling Show makes the panel animate in from a hidden state.
			TopPanel.Init();
			TopPanel.InstantHide();
			TopPanel.Show();

			//binoculars panel
			if (_weaponController.CurrentWeapons.ContainsKey(Weapon.WeaponPlace.SpecialGun))
			{
				BinocularsPanel.Init(
					() => _mechController.health, 
					() => _weaponController.ShotDelay(Weapon.WeaponPlace.SpecialGun), 
					_weaponController.CurrentWeapons[Weapon.WeaponPlace.SpecialGun].Weapon, 
					_weaponCursors[_weaponController.CurrentWeapons[Weapon.WeaponPlace.SpecialGun].WeaponObject.FirePoint].transform);
				BinocularsPanel.Show(false);
			}
			
			//statistics panel
			MapActiveObject[] tankStatsInfos = new MapActiveObject[WorldController.TankDuelistList.Count + 1];
			tankStatsInfos[0] = WorldController.PlayerMachine;
			for (int i = 0; i < WorldController.TankDuelistList.Count; i++)
			{
				tankStatsInfos[i + 1] = WorldController.TankDuelistList[i].MapActiveObject;
			}

			DeathmatchStatistics.Init(tankStatsInfos, GameController.instance);

			//timer
			if (!PolygonTutorial.isActive)
			{
				Debug.Log("Timer Start");
				// Match length in seconds: 180 by default. Tutorial step 9 keeps 180 even in a
				// starter battle; otherwise a starter battle gets 120. When the timer runs out,
				// the game ends.
				float timer = 180;

				if (HungarTutorial.GetStep() == 9)
					timer = 180;
				else if (BotDifficulty.IsStarterBattle())
					timer = 120;

				TopPanel.StartTimer(timer, () => GameController.instance.GameOver());
			}

			// The polygon tutorial hides the top panel and statistics button and blocks pausing.
			if (PolygonTutorial.isActive)
			{
				TopPanel.gameObject.SetActive(false);
				StatisticsButton.InstantHide();
				PauseButton.interactable = false;
			}

			UpperIndicatorScore.Init();

			_initialized = true;
		}

		/// <summary>
		/// Turns camera zoom into a multiplier of at least 1. For example, zoom 3 gives 1 + (2 / 2)
		/// × 1.5 = 2.5, and any zoom below 1 is clamped to 1.
		/// </summary>
		private float BonusDamage()
		{
			float value = 1f + (CameraControll.CameraZoom - 1f) / 2f * 1.5f;
			if (value < 1f)
				value = 1f;

			return value;
		}

		public void ShowBinoculars(bool show)
		{
			if (show)
			{
				TopPanel.Hide();
				BinocularsPanel.Show(true);
			}
			else
			{
				// In the polygon tutorial the top panel stays hidden, matching Init, which
				// deactivated it.
				if (!PolygonTutorial.isActive)
					TopPanel.Show();

				BinocularsPanel.Show(false);
			}
		}

		/// <summary>
		/// Re-initialises the tank from the current StaticData, re-attaches the health bar listener
		/// and refreshes the bar, then closes the binoculars and resets their position.
		/// </summary>
		public void PlayerReInit()
		{
			_mechController.Init(
				StaticData.PlayerParams,
				StaticData.Technologies[StaticData.PlayerParams.TankID],
				() => MoveControl.Direction);

			_mechController.OnHealthChange.AddListener(val => TopPanel.HealthBar.fillAmount = val);
			TopPanel.HealthBar.fillAmount = _mechController.health;

			ShowBinoculars(false);
			BinocularsPanel.ResetPosition();
		}

		void SendFpsAnalitics()
		{
			GameObject analiticObject = new GameObject("FPSAnalitics");
			analiticObject.AddComponent<FPSAnalitics>();
			analiticObject.transform.SetParent(null);
		}

		/// <summary>
		/// Handles three cases. A known transform with a sprite is re-shown with the new sprite and
		/// colour. A known transform with a null sprite hides its cursor, returns it to the end of
		/// the pool and drops the mapping. An unknown transform takes the first free cursor from
		/// the pool, so at least one free cursor must remain, or the index 0 access throws.
		/// </summary>
		public void SetWeaponCursor(Transform targetTransform, Sprite sprite = null, Color color = new Color(), Weapon.WeaponPlace place = Weapon.WeaponPlace.Machinegun)
		{
			if (_weaponCursors.ContainsKey(targetTransform))
			{
				if (sprite != null)
				{
					_weaponCursors[targetTransform].Show(targetTransform, sprite, color);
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
			}
		}

		void FixedUpdate()
		{
			if (!_initialized)
				return;

			UpdateCursors();
		}

		void UpdateCursors()
		{
		}

		/// <summary>
		/// A negative z means the point is behind the camera, so it is sent to (-100, -100), off
		/// screen. Otherwise the pixel position is divided by this object's local scale. For
		/// example, pixel (800, 400) at scale 0.5 becomes (1600, 800).
		/// </summary>
		public Vector2 GetScreenPosition(Vector3 position)
		{
			Vector3 resultPosition = _camera.WorldToScreenPoint(position);

			if (resultPosition.z < 0)
				return -100 * Vector2.one;

			float xPos = resultPosition.x / transform.localScale.x;
			float yPos = resultPosition.y / transform.localScale.y;

			return new Vector2(xPos, yPos);
		}

		public void PauseShow()
		{
			// Opens the pause window only while a game is running.
			if (GameController.isGame)
				PauseWindow.Show(_worldController.GameController);
		}

		/// <summary>
		/// Input to the UI needs an EventSystem. If the scene has none, one is created with a
		/// StandaloneInputModule and placed under this object's grandparent.
		/// </summary>
		void CheckEventSystem()
		{
			if (FindObjectOfType<UnityEngine.EventSystems.EventSystem>() == null)
			{
				GameObject eventSys = new GameObject("eventSystem");
				eventSys.transform.SetParent(transform.parent.parent);
				eventSys.AddComponent<UnityEngine.EventSystems.EventSystem>();
				eventSys.AddComponent<UnityEngine.EventSystems.StandaloneInputModule>();
			}
		}

		public void ShowStatistics()
		{
			DeathmatchStatistics.ShowInfo();
			Amplitude.Instance.logEvent("open_scoreboard_by_button");
		}

		public void Hide()
		{
			// SetUpdate(true) makes this fade ignore Time.timeScale, so it still plays when the
			// game is paused.
			FadeCanvasGroup.DOFade(0, 1).SetUpdate(true);
		}
	}
}

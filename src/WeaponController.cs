/*
 * Runs a tank's weapons by mount place. Init builds one WeaponInfo per serialized WeaponObject,
 * and LateUpdate counts every delay down each frame. Each fire method first checks that its place
 * exists, that its delay has run out and that the machine is active. It then launches through
 * BulletController, resets the delay scaled by the ShootSpeed bonus, replays the muzzle effect and
 * plays the sound. The static helpers cut power to opposing objects in range.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Dordevel;

public class WeaponController : MonoBehaviour
{
	/// <summary>
	/// Keyed by the place that WeaponList gives each weapon type; two WeaponObjects mapping to the
	/// same place make Dictionary.Add throw in Init.
	/// </summary>
	public Dictionary<Weapon.WeaponPlace, WeaponInfo> CurrentWeapons { get; private set; } 

	/// <summary>
	/// The same keys in insertion order, which LateUpdate uses to count down delays.
	/// </summary>
	private List<Weapon.WeaponPlace> activePlaces;

	[SerializeField] private WeaponObject[] weapons;

	public bool SniperState = false;

	MapActiveObject machine;

	BulletBase activeBullet;

	Transform targetingTransform;

	TankParamsManager tankParamsManager;

	/// <summary>
	/// Multiplies only special-gun damage, by 2.5 when SniperState is set.
	/// </summary>
	float SniperBonus { get { return SniperState ? 2.5f : 1f; } }

	bool initialized;


	/// <summary>
	/// Returns the remaining delay as a fraction of a full reload: right after a shot it is 1, and
	/// it then falls. Because LateUpdate keeps subtracting, the fraction goes negative once the
	/// weapon is ready. A missing place returns 1.
	/// </summary>
	public float ShotDelay(Weapon.WeaponPlace place)
	{
		if (CurrentWeapons != null && CurrentWeapons.ContainsKey(place))
		{
			return CurrentWeapons[place].CurrentDelay / (CurrentWeapons[place].Weapon.ReloadSpeed * tankParamsManager.GetBonus(TankStat.StatType.ShootSpeed));
		}
		return 1;
	}

	public void Init(Transform targetingTransform, TankParamsManager tankParamsManager)
	{
		// Destroys effect instances from an earlier Init so they are not left in the scene when
		// the dictionary is rebuilt.
		if (CurrentWeapons != null && CurrentWeapons.Count > 0)
		{
			foreach (KeyValuePair<Weapon.WeaponPlace, WeaponInfo> pair in CurrentWeapons)
			{
				if (pair.Value.ShootEffect != null)
					Destroy(pair.Value.ShootEffect);
			}
		}

		activePlaces = new List<Weapon.WeaponPlace>();
        CurrentWeapons = new Dictionary<Weapon.WeaponPlace, WeaponInfo>();
        for (int i = 0; i < weapons.Length; i++)
        {
            Weapon.WeaponPlace place = WeaponList.WeaponPlace(weapons[i].Weapon);
            activePlaces.Add(place);
            CurrentWeapons.Add(place, new WeaponInfo(weapons[i]));
        }
        this.targetingTransform = targetingTransform;
		this.machine = GetComponent<MapActiveObject>();
		this.tankParamsManager = tankParamsManager;

		// Hides a laser beam kept from before, so the next laser shot spawns a fresh one.
		if (activeBullet != null)
		{
			activeBullet.Hide();
			activeBullet = null;
		}

		initialized = true;
	}

	public void ShotMachinegun(float bonusDamage = 1)
	{
		if (CurrentWeapons == null || !CurrentWeapons.ContainsKey(Weapon.WeaponPlace.Machinegun) || CurrentWeapons[Weapon.WeaponPlace.Machinegun].CurrentDelay > 0 || !machine.isActive)
		{
			return;
		}

		Transform shootingPoint = CurrentWeapons[Weapon.WeaponPlace.Machinegun].WeaponObject.FirePoint;
		Weapon weapon = CurrentWeapons[Weapon.WeaponPlace.Machinegun].Weapon;

		switch (weapon.Type)
		{
			case Weapon.WeaponType.Shotgun:
				// A 3x3 grid of pellet directions, one pellet per cell.
				Vector2[] spread = new Vector2[9];
				spread[0] = new Vector2(0, 0);
				spread[1] = new Vector2(1, 0);
				spread[2] = new Vector2(-1, 0);
				spread[3] = new Vector2(0, 1);
				spread[4] = new Vector2(1, 1);
				spread[5] = new Vector2(-1, 1);
				spread[6] = new Vector2(0, -1);
				spread[7] = new Vector2(1, -1);
				spread[8] = new Vector2(-1, -1);
				// The forward head start for outer pellets; BaseSpeed 100 and fixedDeltaTime 0.02
				// give 2.6, with corners getting twice that.
				float startDis = weapon.BaseSpeed * Time.fixedDeltaTime * 1.3f;
				for (int i = 0; i < spread.Length; i++)
				{
					// The spawn offset is 0.2 units per grid step around a point 0.2 above the
					// fire point; for example, (-1, -1) lands 0.2 to the left at the fire point's
					// height.
					Vector3 point = spread[i].x * shootingPoint.right + (spread[i].y + 1) * shootingPoint.up;
					point = point * 0.2f + shootingPoint.position;
					float x, y;
					if (spread[i].x == 0 && spread[i].y == 0)
					{
						x = UnityEngine.Random.Range(-1f, 1f);
						y = UnityEngine.Random.Range(-1f, 1f);
					}
					else if (spread[i].x == 0)
					{
						x = UnityEngine.Random.Range(-1f, 1f);
						// Keeps |y| at least |x| with the cell's y sign, so an upper or lower
						// pellet deviates mostly vertically; side pellets mirror this on x.
						y = UnityEngine.Random.Range(Mathf.Abs(x), 1) * Mathf.Sign(spread[i].y);
						point += shootingPoint.forward * startDis;
					}
					else if (spread[i].y == 0)
					{
						y = UnityEngine.Random.Range(-1f, 1f);
						x = UnityEngine.Random.Range(Mathf.Abs(y), 1) * Mathf.Sign(spread[i].x);
						point += shootingPoint.forward * startDis;
					}
					else
					{
						// Corner pellets pick each axis from the half-range matching the cell's
						// sign; for example, (1, 1) gives both values in 0..1.
						x = UnityEngine.Random.Range(spread[i].x == 1 ? 0 : -1f, spread[i].x == -1 ? 0 : 1);
						y = UnityEngine.Random.Range(spread[i].y == 1 ? 0 : -1f, spread[i].y == -1 ? 0 : 1);
						point += shootingPoint.forward * startDis * 2;
					}
					// The random deviation is scaled by 0.03 and added to forward, so the spread
					// stays narrow.
					Vector3 tempVector = x * 0.03f * shootingPoint.right + y * 0.03f * shootingPoint.up;
					BulletController.Launch(weapon.BulletsType, point, point + (shootingPoint.forward + tempVector) * 100, weapon.BaseDamage * tankParamsManager.GetBonus(
						TankStat.StatType.Damage) * bonusDamage, machine.faction, weapon.ExplosionRange, weapon.ExplosionForce, weapon.BaseSpeed, machine, weapon.Type);
				}
				break;
			case Weapon.WeaponType.Laser:
				// A laser whose beam is still active is relaunched in place rather than spawning a
				// new bullet on each shot.
				if (activeBullet != null && activeBullet.isActive)
				{
					activeBullet.Launch(shootingPoint.position, shootingPoint.position + shootingPoint.forward * 100, weapon.BaseDamage * tankParamsManager.GetBonus(
						TankStat.StatType.Damage) * bonusDamage, machine.faction, weapon.ExplosionRange, weapon.ExplosionForce, weapon.BaseSpeed);
				}
				else
				{
					activeBullet = BulletController.Launch(weapon.BulletsType, shootingPoint.position, shootingPoint.position + shootingPoint.forward * 100, weapon.BaseDamage * tankParamsManager.GetBonus(
						TankStat.StatType.Damage) * bonusDamage, machine.faction, weapon.ExplosionRange, weapon.ExplosionForce, weapon.BaseSpeed, machine, weapon.Type);
				}
				break;
			default:
				BulletController.Launch(weapon.BulletsType, shootingPoint.position, shootingPoint.position + shootingPoint.forward * 100, weapon.BaseDamage * tankParamsManager.GetBonus(
					TankStat.StatType.Damage) * bonusDamage, machine.faction, weapon.ExplosionRange, weapon.ExplosionForce, weapon.BaseSpeed, machine, weapon.Type);
				break;
		}

		// The delay is the weapon's ReloadSpeed times the ShootSpeed bonus; LateUpdate counts it
		// back to zero.
		CurrentWeapons[Weapon.WeaponPlace.Machinegun].CurrentDelay = weapon.ReloadSpeed * tankParamsManager.GetBonus(TankStat.StatType.ShootSpeed);
		ShootEffect(Weapon.WeaponPlace.Machinegun, shootingPoint);
		SoundManager.Play(weapon.ShootSounds, shootingPoint.position);
	}

	/// <summary>
	/// Returns true only when a shot was actually fired.
	/// </summary>
	public bool ShotSpecial(float bonusDamage = 1)
	{
		if (CurrentWeapons == null || !CurrentWeapons.ContainsKey(Weapon.WeaponPlace.SpecialGun) || CurrentWeapons[Weapon.WeaponPlace.SpecialGun].CurrentDelay > 0 || !machine.isActive)
		{
			return false;
		}

		Transform shootingPoint = CurrentWeapons[Weapon.WeaponPlace.SpecialGun].WeaponObject.FirePoint;
		Weapon weapon = CurrentWeapons[Weapon.WeaponPlace.SpecialGun].Weapon;

		if (weapon.Autotarget)
		{
			// With autotarget, the bullet is launched at the found target object; otherwise it
			// flies straight along FirePoint's forward.
			MapActiveObject target = AutoTargetController.CheckTargetByTransform(targetingTransform, machine.faction);

			if (target != null)
			{
				BulletController.Launch(weapon.BulletsType, shootingPoint.position, target, weapon.BaseDamage * tankParamsManager.GetBonus(
					TankStat.StatType.Damage) * bonusDamage * SniperBonus, machine.faction, weapon.ExplosionRange, weapon.ExplosionForce, weapon.BaseSpeed, machine, weapon.Type, SniperState);
			}
			else
			{
				BulletController.Launch(weapon.BulletsType, shootingPoint.position, shootingPoint.position + shootingPoint.forward * 100, weapon.BaseDamage * tankParamsManager.GetBonus(
					TankStat.StatType.Damage) * bonusDamage * SniperBonus, machine.faction, weapon.ExplosionRange, weapon.ExplosionForce, weapon.BaseSpeed, machine, weapon.Type, SniperState);
			}
		}
		else
		{
			BulletController.Launch(weapon.BulletsType, shootingPoint.position, shootingPoint.position + shootingPoint.forward * 100, weapon.BaseDamage * tankParamsManager.GetBonus(
					TankStat.StatType.Damage) * bonusDamage * SniperBonus, machine.faction, weapon.ExplosionRange, weapon.ExplosionForce, weapon.BaseSpeed, machine, weapon.Type, SniperState);
		}
		CurrentWeapons[Weapon.WeaponPlace.SpecialGun].CurrentDelay = weapon.ReloadSpeed * tankParamsManager.GetBonus(TankStat.StatType.ShootSpeed);
		ShootEffect(Weapon.WeaponPlace.SpecialGun, shootingPoint);
		// Applies recoil to the machine for heavy weapon types before the sound plays.
		AfterShot(shootingPoint, weapon);
		SoundManager.Play(weapon.ShootSounds, shootingPoint.position);
		return true;
	}

	public void SpecialAction()
	{
		if (CurrentWeapons == null || !CurrentWeapons.ContainsKey(Weapon.WeaponPlace.Action) || CurrentWeapons[Weapon.WeaponPlace.Action].CurrentDelay > 0 || !machine.isActive)
		{
			return;
		}

		Transform shootingPoint = CurrentWeapons[Weapon.WeaponPlace.Action].WeaponObject.FirePoint;
		Weapon weapon = CurrentWeapons[Weapon.WeaponPlace.Action].Weapon;
		switch (weapon.Type)
		{
			case Weapon.WeaponType.EMS:
				CheckPowerOff(shootingPoint.position, weapon.BaseSpeed, weapon.BaseDamage, machine.faction);
				ShootEffect(Weapon.WeaponPlace.Action, shootingPoint);
                // EMS and the other action delays use ReloadSpeed without the ShootSpeed bonus.
                CurrentWeapons[Weapon.WeaponPlace.Action].CurrentDelay = weapon.ReloadSpeed;
				break;
			case Weapon.WeaponType.ForceField:
				// ForceField fires and starts its delay only when the weapon has an effect
				// instance, because that instance is the field itself.
				if (CurrentWeapons[Weapon.WeaponPlace.Action].ShootEffect != null)
				{
					CurrentWeapons[Weapon.WeaponPlace.Action].ShootEffect.gameObject.SetActive(false);
					CurrentWeapons[Weapon.WeaponPlace.Action].ShootEffect.GetComponent<ForceField>().Show(transform, weapon.BaseDamage, new Vector3(weapon.BaseSpeed, weapon.BaseSpeed, weapon.BaseSpeed));
					CurrentWeapons[Weapon.WeaponPlace.Action].CurrentDelay = weapon.ReloadSpeed;
				}
				break;
			case Weapon.WeaponType.AirStrike:
				// AirStrike uses the machinegun if there is one and otherwise SpecialGun, so that
				// key must exist. It waits for that gun to be ready and then puts both the gun and
				// the action on cooldown.
				Weapon.WeaponPlace mainPlace = CurrentWeapons.ContainsKey(Weapon.WeaponPlace.Machinegun) ? Weapon.WeaponPlace.Machinegun : Weapon.WeaponPlace.SpecialGun;
				if (CurrentWeapons[mainPlace].CurrentDelay > 0)
					return;
				
				BulletController.Launch(weapon.BulletsType, shootingPoint.position, shootingPoint.position + shootingPoint.forward * 100, weapon.BaseDamage * tankParamsManager.GetBonus(
					TankStat.StatType.Damage), machine.faction, weapon.ExplosionRange, weapon.ExplosionForce, weapon.BaseSpeed, machine, weapon.Type);
				CurrentWeapons[Weapon.WeaponPlace.Action].CurrentDelay = weapon.ReloadSpeed;
				CurrentWeapons[mainPlace].CurrentDelay = CurrentWeapons[mainPlace].Weapon.ReloadSpeed * tankParamsManager.GetBonus(TankStat.StatType.ShootSpeed);
				break;
			case Weapon.WeaponType.RadarImpulse:
				// Triggers a radar impulse explosion on every active object in the primary and
				// secondary mission target lists.
				for (int i = 0; i < GameController.instance.WorldMissionController.Targets.Length; i++)
				{
					for (int j = 0; j < GameController.instance.WorldMissionController.Targets[i].Target.Length; j++)
					{
						if (GameController.instance.WorldMissionController.Targets[i].Target[j].isActive)
							ExplosionController.Show(ExplosionController.ExplosionType.RadarImpulse, GameController.instance.WorldMissionController.Targets[i].Target[j].transform,
								weapon.BaseDamage, machine.faction);
					}
				}
				for (int i = 0; i < GameController.instance.WorldMissionController.SecondaryTargets.Length; i++)
				{
					for (int j = 0; j < GameController.instance.WorldMissionController.SecondaryTargets[i].Target.Length; j++)
					{
						if (GameController.instance.WorldMissionController.SecondaryTargets[i].Target[j].isActive)
							ExplosionController.Show(ExplosionController.ExplosionType.RadarImpulse, GameController.instance.WorldMissionController.SecondaryTargets[i].Target[j].transform,
								weapon.BaseDamage, machine.faction);
					}
				}
				CurrentWeapons[Weapon.WeaponPlace.Action].CurrentDelay = weapon.ReloadSpeed;
				break;
		}
		// Reached by every case except an AirStrike blocked by the main gun delay, so the sound
		// plays even when ForceField had no effect to show.
		SoundManager.Play(weapon.ShootSounds, shootingPoint != null ? shootingPoint.position : transform.position);
	}

	/// <summary>
	/// Checks every building and vehicle, then the player machine; range and duration arrive here
	/// as the EMS weapon's BaseSpeed and BaseDamage.
	/// </summary>
	public static void CheckPowerOff(Vector3 point, float range, float duration, DestroybleObject.Faction faction)
	{
		for (int i = 0; i < WorldController.BuildingsList.Count; i++)
		{
			SingleCheckPowerOff(WorldController.BuildingsList[i], point, range, duration, faction);
		}
		for (int i = 0; i < WorldController.VehiclesList.Count; i++)
		{
			SingleCheckPowerOff(WorldController.VehiclesList[i], point, range, duration, faction);
		}
		SingleCheckPowerOff(WorldController.PlayerMachine, point, range, duration, faction);
	}

	public static void SingleCheckPowerOff(MapActiveObject target, Vector3 point, float range, float duration, DestroybleObject.Faction faction)
	{
		// Only an Enemy source against an Enemy target, or a Friend source against a Friend
		// target, is skipped; every other faction pair can be hit.
		if ((target.faction == DestroybleObject.Faction.Enemy && faction == DestroybleObject.Faction.Enemy) || (target.faction == DestroybleObject.Faction.Friend && faction == DestroybleObject.Faction.Friend))
			return;

		// The distance is measured from the target's center; with range 10, a target 12 away is
		// skipped.
		if ((target.center - point).magnitude > range)
			return;

		target.SetPowerOff(duration);
	}


	void LateUpdate()
	{
		if (!initialized)
		{
			return;
		}

		float delta = Time.deltaTime;

		for (int i = 0; i < activePlaces.Count; i++)
		{
			// Delays keep dropping below zero; the fire methods only test for a value greater than
			// 0.
			CurrentWeapons[activePlaces[i]].CurrentDelay -= delta;
		}
	}

	private void AfterShot(Transform shotPoint, Weapon weapon)
	{
		switch (weapon.Type)
		{
			case Weapon.WeaponType.Maingun:
				// The recoil pushes opposite the firing direction, with a magnitude set by weapon
				// type; other types get none.
				machine.rigidbody.AddForce(shotPoint.forward * -1 * 5000000);
				break;
			case Weapon.WeaponType.Rocket:
			case Weapon.WeaponType.AutotargetRocket:
				machine.rigidbody.AddForce(shotPoint.forward * -1 * 2500000);
				break;
			case Weapon.WeaponType.Railgun:
			case Weapon.WeaponType.Mortar:
				machine.rigidbody.AddForce(shotPoint.forward * -1 * 13000000);
				break;
		}
	}

	private void ShootEffect(Weapon.WeaponPlace place, Transform point)
	{
		GameObject effect = CurrentWeapons[place].ShootEffect;

		if (effect != null)
		{
            // Turning the effect off and then on restarts it on each shot.
            effect.gameObject.SetActive(false);
            // An effect already parented to the fire point follows it, so it is moved and aimed
            // only when it sits elsewhere.
            if (point != effect.transform.parent)
            {
                effect.transform.position = point.position;
                effect.transform.forward = point.forward;
            }
            effect.gameObject.SetActive(true);
		}
	}

    public class WeaponInfo
    {
        public Weapon Weapon;
        public float CurrentDelay;
        public GameObject ShootEffect;
        public WeaponObject WeaponObject;

        /// <summary>
        /// Looks up the weapon data for the object's type and instantiates a private, inactive copy
        /// of its shoot effect, if one exists, with the delay starting ready at 0.
        /// </summary>
        public WeaponInfo(WeaponObject weaponObject)
        {
            this.Weapon = WeaponList.Items[weaponObject.Weapon];
            CurrentDelay = 0;
            if (Weapon.ShootEffect != null)
            {
                ShootEffect = Instantiate(Weapon.ShootEffect);
                ShootEffect.gameObject.SetActive(false);
            }
			WeaponObject = weaponObject;
        }
    }
}


/// <summary>
/// Scene component for each weapon mount: its Weapon type selects the Weapon data and the mount
/// place, and FirePoint is where shots and effects start.
/// </summary>
[Serializable]
public class WeaponObject : MonoBehaviour
{
	public Weapon.WeaponType Weapon;
	public Transform RotatePoint;
	public Transform FirePoint;

	public Vector2 MaxAngle;
	public Vector2 MinAngle;

	public float RotateSpeed;
}

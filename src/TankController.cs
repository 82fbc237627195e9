/*
 * Runs a tank's health, damage, pickups and border handling on top of MapActiveObject. Init builds
 * a TankParamsManager from the player's tank id and technologies, derives MaxHealth from it, then
 * hands the same manager to WeaponController and TankPhysics. Collisions turn impulse into ram
 * damage for both the struck object and the tank itself. The damage paths here end in the
 * seven-argument Hit, which plays the sound, spawns the death explosion, updates smoke and fire,
 * and raises OnHealthChange. Trigger entries are sorted by layer into collectables, world borders
 * and waypoints, and ReturnFromBorder steers the tank through TankPhysics.MoveToPoint while it
 * stays inside a return border.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class TankController : MapActiveObject
{
	/// <summary>
	/// Recreated in every Init, so listeners from a previous life are dropped. Invoked with health
	/// after each hit and each health pickup.
	/// </summary>
	public Event<float> OnHealthChange;

	public Transform CameraPosition;
	public Transform CameraRotatePoint;
	public Transform TargettingTransform;
	public Transform FrontRaycast;
	/// <summary>
	/// The same transform that TankPhysics.HeadRotate pitches toward the target.
	/// </summary>
	public Transform BinocularsTransform
	{
		get
		{
			return weaponController.CurrentWeapons[Weapon.WeaponPlace.SpecialGun].WeaponObject.RotatePoint;
		}
	}

	[SerializeField]
	private ParticleSystem smoke;
	[SerializeField]
	private ParticleSystem fire;

	private TankPhysics tankPhysics;
	private WeaponController weaponController;
	/// <summary>
	/// Set on entering a ground collider and cleared on leaving one; FixedUpdate uses it as one
	/// condition for counting time spent upside down.
	/// </summary>
	private bool grounded;

	private ParticleSystem.MainModule smokeMainModule;
	private ParticleSystem.MainModule fireMainModule;
	/// <summary>
	/// The return border the tank is inside; ReturnFromBorder keeps looping while this is non-null.
	/// </summary>
	private WorldBorder returnFromBorder;
	/// <summary>
	/// Kept so that leaving some other leave border does not hide the warning.
	/// </summary>
	private WorldBorder leaveBorder;

	private Coroutine returnFromBorderCoroutine;
	private TankSkinController tankSkin;

	/// <summary>
	/// Seconds spent upside down; reset on every FixedUpdate that does not take the early return.
	/// </summary>
	private float tankRevertTimer;

	private bool isBot;

	private TankParamsManager tankParamsManager;

	/// <summary>
	/// Looked up once and kept disabled while the tank is alive; Die enables it.
	/// </summary>
	private UnityEngine.AI.NavMeshObstacle obstacle;

	public void Init(
		PlayerParams playerParams,
		int[] technologies,
		TankPhysics.GetMoveDirection controlInput,
		bool isBot = false,
		float healthCoef = 1f,
		float damageCoef = 1f
	)
	{
		PlayerParams = playerParams;

		// Built first because MaxHealth, WeaponController and TankPhysics below all read from it.
		tankParamsManager = new TankParamsManager(playerParams.TankID, technologies);
		tankParamsManager.SetAdditionCoef(TankStat.StatType.Health, healthCoef);
		tankParamsManager.SetAdditionCoef(TankStat.StatType.Damage, damageCoef);

		this.isBot = isBot;

		// In the polygon tutorial, bots keep whatever MaxHealth they already had. Otherwise
		// MaxHealth is Health times (1 + Defence); for example, Health 1000 with Defence 0.25
		// gives 1250.
		if (!PolygonTutorial.isActive || !isBot)
		{
			MaxHealth = tankParamsManager.GetValue(TankStat.StatType.Health) * (1 + tankParamsManager.GetValue(TankStat.StatType.Defence));
		}

		tankPhysics = GetComponent<TankPhysics>();
		// Undoes DieExplosion from a previous death, reattaching the head and restoring the wheel
		// springs.
		tankPhysics.ResetDie();

		base.Init();

		tankSkin = GetComponent<TankSkinController>();

		// Before the last tutorial step, the player's tank gets the card list {-1} instead of the
		// equipped cards.
		if (!isBot && HungarTutorial.GetStep() < HungarTutorial.LastStep)
		{
			var cards = new int[] { -1 };
			tankSkin.Init(cards);
		}
		else
		{
			tankSkin.Init(PlayerParams.EquipedCards.ToArray());
		}

		weaponController = GetComponent<WeaponController>();
		weaponController.Init(
			TargettingTransform, 
			tankParamsManager
		);

		tankPhysics.Init(controlInput, tankParamsManager, isBot);

		// Clears motion carried over when the object is reused.
		rigidbody.velocity = Vector3.zero;

		grounded = false;

		smoke.gameObject.SetActive(false);
		smokeMainModule = smoke.main;

		fire.gameObject.SetActive(false);
		fireMainModule = fire.main;

		OnHealthChange = new Event<float>();

		// Drops the border state and any running return coroutine from a previous life.
		returnFromBorder = null;

		if (returnFromBorderCoroutine != null)
		{
			StopCoroutine(returnFromBorderCoroutine);
		}

		tankRevertTimer = 0f;

		// RespSetToZeroForce is passed both as the action and as the value callback of a
		// one-second timer, which damps speed and spin right after spawn.
		Timer.StartTimer(
			1f,
			new System.Action(RespSetToZeroForce),
			false,
			(val) => RespSetToZeroForce(),
			0f
		);

		if (obstacle == null)
		{
			obstacle = GetComponent<UnityEngine.AI.NavMeshObstacle>();
		}

		if (obstacle != null)
		{
			obstacle.enabled = false;
		}
	}
	
	/// <summary>
	/// The impulse magnitude divided by 3000 is the damage figure. For example, an impulse of 90000
	/// gives 30, which is over the 20 threshold, so the tank takes (30 − 20) × 0.6 = 6 damage.
	/// </summary>
	private void OnCollisionEnter(Collision collision)
	{
		if (WorldController.IsGroundCollider(collision.collider))
		{
			grounded = true;

			float totalDamage = collision.impulse.magnitude / 3000;

			if (totalDamage > 20)
			{
				Hit(
					(totalDamage - 20) * 0.6f,
					collision.contacts[0].point,
					collision.impulse,
					Random.value > 0.5f ? "Taran01" : "Taran02",
					this
				);
			}

			return;
		}

		DestroybleObject hitObject = collision.gameObject.GetComponent<DestroybleObject>();

		if (hitObject != null)
		{
			float totalDamage = collision.impulse.magnitude / 3000;

			bool good = false;

			// This is −1 when the impulse points from the tank's center toward the object, and +1
			// otherwise. It flips the impulse passed to both Hit calls.
			int direction = Vector3.Dot(
				collision.impulse,
				hitObject.transform.position - center
			) > 0f ? -1 : 1;

			// Only non-friendly objects without their own rigidbody take ram damage or can count
			// as a kill.
			if (hitObject.faction != DestroybleObject.Faction.Friend && hitObject.rigidbody == null)
			{
				// good ends true only if the object was active before the hit and inactive after
				// it, meaning the ram finished it off.
				good = hitObject.isActive;

				// The damage number is shown only for the local player, and only while the target
				// (the part's TargetObject, when the object is a part) still has health.
				if (Type == ObjectType.CurrentPlayer)
				{
					MapActiveObject target;

					var part = hitObject as DestroyblePart;

					if (part != null)
					{
						target = part.TargetObject as MapActiveObject;
					}
					else
					{
						target = hitObject as MapActiveObject;
					}

					if (target != null && target.health > 0)
					{
						TargetDamage.Show(totalDamage.ToString("F0"), collision.contacts[0].point, 1f);
					}
				}

				hitObject.Hit(
					totalDamage,
					collision.contacts[0].point,
					collision.impulse * direction,
					this,
					Weapon.WeaponType.Ram
				);

				good = good && !hitObject.isActive;

				if (good)
				{
					// A finishing ram pushes the tank with −0.8 times the collision impulse.
					rigidbody.AddForce(collision.impulse * -0.8f, ForceMode.Impulse);
				}
			}

			// Self-damage above 20 is scaled by 0.2 after a kill and by 0.7 otherwise. For
			// example, a figure of 50 gives 6 or 21.
			if (totalDamage > 20)
			{
				Hit(
					(totalDamage - 20) * (good ? 0.2f : 0.7f),
					collision.contacts[0].point,
					collision.impulse * direction,
					Random.value > 0.5f ? "Taran01" : "Taran02",
					hitObject,
					Weapon.WeaponType.Ram
				);
			}
		}
		else
		{
			// Colliders with no DestroybleObject are treated like ground, except that grounded is
			// not set and no sender is passed.
			float totalDamage = collision.impulse.magnitude / 3000;

			if (totalDamage > 20)
			{
				Hit(
					(totalDamage - 20) * 0.6f,
					collision.contacts[0].point,
					collision.impulse,
					Random.value > 0.5f ? "Taran01" : "Taran02"
				);
			}
		}
	}

	private void OnCollisionExit(Collision collision) {
		if (WorldController.IsGroundCollider(collision.collider)) {
			grounded = false;
			return;
		}
	}

	private void FixedUpdate()
	{
		// Upside down and either grounded or not rising: the player is flagged as needing help.
		// After 1.5 seconds the tank takes 5 damage per second, applied per physics step. The
		// return skips the timer reset.
		if (transform.up.y < 0f)
		{
			if (grounded || rigidbody.velocity.y < 0.1f)
			{
				if (Type == ObjectType.CurrentPlayer)
				{
					TankRecover.NeedHelp = true;
				}

				tankRevertTimer += Time.fixedDeltaTime;

				if (tankRevertTimer > 1.5f)
				{
					Hit(5f * Time.fixedDeltaTime, transform.position, Vector3.zero, string.Empty, this);
				}

				return;
			}
		}

		// Tipped nearly onto its side and almost stopped, the tank gets a world-space z torque
		// whose sign follows transform.right.y, to roll it back.
		if (transform.up.y < 0.15f)
		{
			if (rigidbody.velocity.magnitude < 1f)
			{
				rigidbody.AddTorque(0f, 0f, 1000f * Mathf.Sign(transform.right.y));
			}
		}

		// Reaching this line means the tank is not stuck upside down, so the timer restarts.
		tankRevertTimer = 0f;
	}

	public void Hit(
		float damage,
		Vector3 point,
		Vector3 direction,
		string hitSound,
		DestroybleObject sender = null,
		Weapon.WeaponType weaponType = Weapon.WeaponType.None,
		bool sniperShot = false
	)
	{
		// Hits on an inactive tank are ignored entirely: no sound, no event.
		if (!isActive)
		{
			return;
		}

		// In the polygon tutorial, the player's damage below 10000 becomes damage × 0.1 × health.
		// For example, 20 at health 0.5 becomes 1. The 1000000 lethal hits used by borders skip
		// this scaling.
		if (PolygonTutorial.isActive && Type == ObjectType.CurrentPlayer && damage < 10000f)
		{
			base.Hit(damage * 0.1f * health, point, direction, sender, weaponType, sniperShot);
		}
		else
		{
			base.Hit(damage, point, direction, sender, weaponType, sniperShot);
		}

		if (!isBot)
		{
			FightUI.HitWarning.ShowHitByDirection(direction.normalized);
		}
		
		// An empty name means a silent hit, as with flip damage and borders.
		if (hitSound != string.Empty)
		{
			Dordevel.SoundManager.Play(hitSound, point);
		}

		// Clamps health to zero and spawns the destroy explosion, crediting sender and weaponType.
		if (_health <= 0)
		{
			_health = 0f;

			ExplosionController.Show(
				DestroyExplosion,
				center,
				0f,
				faction,
				0f,
				0f,
				sender,
				weaponType
			);
		}
		CheckSmoke();

		if (OnHealthChange != null) {
			OnHealthChange.Invoke(health);
		}
	}

	/// <summary>
	/// Routes base-style calls through the sound-aware overload with the default
	/// "TankHitAdditional" sound.
	/// </summary>
	public override void Hit(
		float damage,
		Vector3 point,
		Vector3 direction,
		DestroybleObject sender = null,
		Weapon.WeaponType weaponType = Weapon.WeaponType.None,
		bool sniperShot = false
	)
	{
		Hit(damage, point, direction, "TankHitAdditional", sender, weaponType, sniperShot);
	}

	protected override void Die(
		DestroybleObject sender = null,
		Weapon.WeaponType weaponType = Weapon.WeaponType.None,
		bool sniperShot = false
	)
	{
		base.Die(sender, weaponType, sniperShot);

		// A roll under 0.25 drops money, 0.25 to 0.5 drops health, and anything higher drops
		// nothing. The item appears 2 units up and is thrown upward at about 10 with a small
		// random sideways spread.
		float r = Random.value;

		if (r < 0.5f)
		{
			CollectableItemsController.Show(
				r < 0.25f ? CollectableItem.CollectableType.Money : CollectableItem.CollectableType.Health,
				transform.position + new Vector3(0, 2, 0),
				30f,
				true,
				(Vector3.up + new Vector3(Random.Range(-0.3f, 0.3f), Random.Range(-0.1f, 0.1f), Random.Range(-0.3f, 0.3f))) * 10
			);
		}

		tankPhysics.DieExplosion();

		if (obstacle != null)
		{
			// An enabled NavMeshObstacle makes navigation treat the wreck as blocking.
			obstacle.enabled = true;
		}
	}

	private void CheckSmoke()
	{
		// Smoke appears below 0.65 and grows as health drops. At 0.3, its size is 1.4 and its
		// speed is 0.5 − 0.092 ≈ 0.408.
		if (health < 0.65f)
		{
			if (!smoke.gameObject.activeSelf)
				smoke.gameObject.SetActive(true);

			smokeMainModule.startSize = (1 - health) * 2;
			smokeMainModule.startSpeed = 0.5f - health * 0.3077f;
		}
		else if (smoke.gameObject.activeSelf)
		{
			smoke.gameObject.SetActive(false);
		}

		// Fire appears below 0.3. At 0.1, its size is 0.85 and its speed is 0.7.
		if (health < 0.3f)
		{
			if (!fire.gameObject.activeSelf)
				fire.gameObject.SetActive(true);

			fireMainModule.startSize = 1 - health * 1.5f;
			fireMainModule.startSpeed = 0.8f - health;
		}
		else if (fire.gameObject.activeSelf)
		{
			fire.gameObject.SetActive(false);
		}
	}

	protected override void OnTriggerEnter(Collider collider)
	{
		if (!isActive)
		{
			return;
		}

		// Colliders on layer 17 are checked for a CollectableItem.
		if (collider.gameObject.layer == 17)
		{
			CollectableItem col = collider.GetComponent<CollectableItem>();

			if (col != null)
			{
				switch (col.Type)
				{
					case CollectableItem.CollectableType.Health:
						// Heals Value percent of MaxHealth, capped at MaxHealth. For example,
						// Value 25 with MaxHealth 1250 adds 312.5.
						_health += (col.Value / 100f) * MaxHealth;

						if (_health > MaxHealth)
						{
							_health = MaxHealth;
						}

						CheckSmoke();

						if (OnHealthChange != null)
						{
							OnHealthChange.Invoke(health);
						}

						if (Type == ObjectType.CurrentPlayer)
						{
							PlayerStatsCounter.AddStat(PlayerStatsCounter.StatType.CollectHealth, 1f);
						}

						break;
					// Currency and fuel are only counted for the current player, but bots still
					// consume the item, since Hide runs for every type.
					case CollectableItem.CollectableType.Money:
						if (Type == ObjectType.CurrentPlayer)
						{
							GameController.GameStatsCounter.Add(GameStatsCounter.StatType.MoneyGain, col.Value);
							PlayerStatsCounter.AddStat(PlayerStatsCounter.StatType.CollectCoin, 1f);
						}
						break;
					case CollectableItem.CollectableType.Diamond:
						if (Type == ObjectType.CurrentPlayer)
						{
							GameController.GameStatsCounter.Add(GameStatsCounter.StatType.PremiunMoneyGain, col.Value);
							PlayerStatsCounter.AddStat(PlayerStatsCounter.StatType.CollectDiamond, 1f);
						}
						break;
					case CollectableItem.CollectableType.Fuel:
						if (Type == ObjectType.CurrentPlayer)
						{
							GameController.GameStatsCounter.Add(GameStatsCounter.StatType.FuelGain, col.Value);
							PlayerStatsCounter.AddStat(PlayerStatsCounter.StatType.CollectFuel, 1f);
						}
						break;
				}

				if (Type == ObjectType.CurrentPlayer)
				{
					FightMedals.Show(col.Type, col.Value.ToString("F0"));
				}

				Dordevel.SoundManager.Play("LevelResourcePickedUp", col.transform.position);

				col.Hide();
			}
		}

		if (collider.gameObject.layer == 18)
		{
			WorldBorder wb = collider.GetComponent<WorldBorder>();

			if (wb != null)
			{
				switch (wb.Type)
				{
					case WorldBorder.BorderType.Death:
						// 1000000 damage is lethal and is large enough to skip the tutorial
						// scaling.
						Hit(1000000f, transform.position, Vector3.zero, string.Empty);
						break;
					case WorldBorder.BorderType.Return:
						returnFromBorder = wb;

						if (returnFromBorderCoroutine != null)
						{
							StopCoroutine(returnFromBorderCoroutine);
						}

						// Restarted rather than stacked, so only one return loop runs at a time.
						returnFromBorderCoroutine = StartCoroutine("ReturnFromBorder");
						break;
					case WorldBorder.BorderType.Leave:
						leaveBorder = wb;

						if (!isBot)
						{
							// Only non-bots get the warning. Its callback deals lethal damage if
							// it fires; bots only record the border.
							FightUI.WarningMessage.ShowStatic(
								Localizator.s("leavingTheZone"),
								10,
								() => {
									Hit(1000000f, transform.position, Vector3.zero, string.Empty);
								}
							);
						}
						break;
				}

				// A layer-18 collider without a WorldBorder falls through to the checks below.
				return;
			}
		}

		if (collider.gameObject.layer == 13)
		{
			GameController.ObjectInWaypoint(this, collider, true);

			return;
		}

		// Any other trigger with a DestroybleObject takes 1 ram damage per entry.
		DestroybleObject hitObject = collider.GetComponent<DestroybleObject>();

		if (hitObject != null)
		{
			hitObject.Hit(1f, collider.bounds.center, rigidbody.velocity, this, Weapon.WeaponType.Ram);
		}
	}

	protected override void OnTriggerExit(Collider collider)
	{
		// Border exits clear state only for the same border that was recorded. Layer 18 never
		// reaches the base handler.
		if (collider.gameObject.layer == 18)
		{
			WorldBorder wb = collider.GetComponent<WorldBorder>();

			if (wb != null)
			{
				switch (wb.Type)
				{
					case WorldBorder.BorderType.Return:
						if (wb == returnFromBorder)
						{
							// Clearing this ends the ReturnFromBorder loop at its next check.
							returnFromBorder = null;
						}
						break;
					case WorldBorder.BorderType.Leave:
						if (wb == leaveBorder)
						{
							leaveBorder = null;

							if (!isBot)
							{
								FightUI.WarningMessage.HideStatic();
							}
						}
						break;
				}
			}

			return;
		}

		base.OnTriggerExit(collider);
	}

	/// <summary>
	/// Each second, asks the physics to drive toward ReturnPoint for 2 seconds. The overlapping
	/// windows keep steering continuous, and it stops within a second after the tank leaves the
	/// border.
	/// </summary>
	IEnumerator ReturnFromBorder()
	{
		WaitForSeconds delay = new WaitForSeconds(1f);

		while (returnFromBorder != null)
		{
			tankPhysics.MoveToPoint(2f, returnFromBorder.ReturnPoint);

			yield return delay;
		}
	}

	/// <summary>
	/// Caps speed at 3 while keeping its direction (a speed of 6 is halved) and stops all spin.
	/// </summary>
	private void RespSetToZeroForce()
	{
		float magn = rigidbody.velocity.magnitude;
		
		if (magn > 3)
		{
			rigidbody.velocity *= 3 / magn;
		}

		rigidbody.angularVelocity = Vector3.zero;
	}

	public override bool IsVisible ()
	{
		// With no skin yet, the tank counts as visible.
		if (tankSkin == null)
		{
			return true;
		}

		return tankSkin.IsVisible();
	}
}

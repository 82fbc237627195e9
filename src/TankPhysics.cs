/*
 * Moves and steers the tank body, turns its tracks and aims its guns on every physics step.
 * TankController.Init supplies the input delegate and the TankParamsManager; until then
 * FixedUpdate does nothing, and while the controller is inactive it only brakes and silences the
 * tank. Each step takes a direction (x turns, y drives) either from the delegate or, while a
 * MoveToPoint timer runs, from the vector to a set point. It then applies force and rotation, aims
 * the turret in HeadRotate and animates the tracks in MoveTracks. DieExplosion frees the head and
 * softens wheel springs; ResetDie undoes both.
 */
using UnityEngine;

public class TankPhysics : MonoBehaviour 
{
	/// <summary>
	/// Returns x for turning and y for driving forward or back.
	/// </summary>
	public delegate Vector2 GetMoveDirection();

	[SerializeField]
	private Transform rotatePoint;
	[SerializeField]
	private WheelCollider[] wheels;
	[SerializeField]
	private TankTrack rightTrack;
	[SerializeField]
	private TankTrack leftTrack;
	[SerializeField]
	private Transform head;

	[SerializeField]
	private BoneArrow moveDirectionArrow;
	[SerializeField]
	private BoneArrow moveDirectionArrow2;

	[SerializeField]
	private TankSoundManager soundManager;

	private GetMoveDirection _moveControll;
	private TankController _tankController;
	private WeaponController _weaponController;
	private Transform _targetingTransform;

	private TankParamsManager paramsManager;

	/// <summary>
	/// Subtracted per unit of turn input when MoveTracks scales track speed.
	/// </summary>
	private const float _TRACKMOVEKOEF = 0.09519978f;

	/// <summary>
	/// Tracks whether brakes are on, so the brake loop only runs when that state changes.
	/// </summary>
	private bool _wheelsStopped;
	private Vector3 _moveVelocity;
	private Vector3 _gunAngle;

	/// <summary>
	/// Set by RestoreVelocity; applied once, when the body's speed drops below its magnitude.
	/// </summary>
	private Vector3 _restoreVelocity;
	private bool _isRestoreVelocity;

	/// <summary>
	/// While positive, FixedUpdate steers toward _moveToPointPosition instead of reading input.
	/// </summary>
	private float _moveToPointTimer;
	private Vector3 _moveToPointPosition;

	private bool _initialized;

	private float _frameTime;

	private bool _isBot;

	public void Init(
		GetMoveDirection bodyMove,
		TankParamsManager tankParams, 
		bool isBot
	)
	{
		// Starts braked; the brakes are released only when driving input arrives.
		StopWheels(true);

		_moveControll = bodyMove;

		_tankController = GetComponent<TankController>();
		_weaponController = GetComponent<WeaponController>();

		_targetingTransform = _tankController.TargettingTransform;
		
		paramsManager = tankParams;

		head.transform.localEulerAngles = Vector3.zero;

		// Both guns are optional, so each is checked before its pivot is zeroed.
		if (_weaponController.CurrentWeapons.ContainsKey(Weapon.WeaponPlace.SpecialGun))
		{
			_weaponController.CurrentWeapons[Weapon.WeaponPlace.SpecialGun].WeaponObject.RotatePoint.localEulerAngles = Vector3.zero;
			_gunAngle = _weaponController.CurrentWeapons[Weapon.WeaponPlace.SpecialGun].WeaponObject.RotatePoint.localEulerAngles;
		}
		if (_weaponController.CurrentWeapons.ContainsKey(Weapon.WeaponPlace.Machinegun))
			_weaponController.CurrentWeapons[Weapon.WeaponPlace.Machinegun].WeaponObject.RotatePoint.localEulerAngles = Vector3.zero;

		_isBot = isBot;

		_moveToPointTimer = 0f;

		_tankController.rigidbody.centerOfMass = new Vector3(0, 0, 0);

		rightTrack.Init();
		leftTrack.Init();

		// Only the current player shows direction arrows.
		if (_tankController.Type != DestroybleObject.ObjectType.CurrentPlayer)
		{
			if (moveDirectionArrow != null)
			{
				moveDirectionArrow.gameObject.SetActive(false);
			}

			if (moveDirectionArrow2 != null)
			{
				moveDirectionArrow2.gameObject.SetActive(false);
			}
		}

		soundManager.Init();

		_rotateDamping = 0f;

		_initialized = true;
	}

	private void OnDestroy()
	{
	}

	/// <summary>
	/// Ramps by 0.2 per step while turning, reaching the full turn rate after five steps; it resets
	/// when the turn input is near zero.
	/// </summary>
	float _rotateDamping;

	void FixedUpdate () 
	{
		if (!_initialized)
		{
			return;
		}

		if (!_tankController.isActive)
		{
			if (!_wheelsStopped)
			{
				StopWheels(true);
			}
			
			soundManager.TurnOff();

			return;
		}

		_frameTime = Time.fixedDeltaTime;

		if (_isRestoreVelocity)
		{
			if (_tankController.rigidbody.velocity.magnitude < _restoreVelocity.magnitude)
			{
				_tankController.rigidbody.velocity = _restoreVelocity;
				_isRestoreVelocity = false;
			}
		}

		Vector2 dir = Vector2.zero;

		if (_moveToPointTimer <= 0)
		{
			dir = _moveControll();
		}
		else
		{
			// The direction to the point, expressed in local space; its x and z become turn and
			// drive.
			Vector3 dv = transform.InverseTransformDirection((_moveToPointPosition - transform.position).normalized);

			dir = new Vector2(dv.x, dv.z);

			_moveToPointTimer -= _frameTime;
		}

		soundManager.Refresh(dir);

		if (_tankController.Type == DestroybleObject.ObjectType.CurrentPlayer)
		{
			if (Mathf.Abs(dir.x) < 0.01f)
			{
				_rotateDamping = 0;
			}
			else
			{
				_rotateDamping += 0.2f;

				if (_rotateDamping > 1)
				{
					_rotateDamping = 1;
				}

				// Softens small inputs: x becomes 0.5x + 0.5·x·|x|. For example, 0.5 gives 0.375,
				// while ±1 stays unchanged.
				dir.x = 0.5f * dir.x + Mathf.Sign(dir.x) * dir.x * dir.x * 0.5f;

				dir.x *= _rotateDamping;
			}

			if (dir.magnitude > 0.05f)
			{
				moveDirectionArrow.Show(
					transform.position,
					transform.forward * (dir.y < 0 ? -1 : 1),
					transform.forward * dir.y + transform.right * dir.x * (dir.y < 0 ? -1 : 1),
					true
				);

				if (Mathf.Abs(dir.y) > 0.3f)
				{
					moveDirectionArrow2.Hide();
				}
				else
				{
					// The reverse arrow grows as |y| falls below 0.3. For example, y = 0.15 gives
					// k = 0.5.
					float k = (0.3f - Mathf.Abs(dir.y)) / 0.3f;

					moveDirectionArrow2.Show(
						transform.position,
						transform.forward * (dir.y < 0 ? 1 : -1),
						(transform.forward * -1f * dir.y + transform.right * dir.x * (dir.y < 0 ? 1 : -1)) * k,
						true
					);
				}
			}
			else
			{
				moveDirectionArrow.Hide();
				moveDirectionArrow2.Hide();
			}
		}

		float moveDir = dir.y;
		
		int groundedWheels = 0;
		
		// Counts at most four grounded wheels. The integer division below then gives 1 when four
		// are grounded and 0 otherwise, and that value gates both drive force and turning.
		for (int i = 0; i < wheels.Length && groundedWheels < 4; i++)
		{
			if (wheels[i].isGrounded)
			{
				groundedWheels ++;
			}
		}

		groundedWheels = groundedWheels / 4;

		if (Mathf.Abs(moveDir) > 0.05f)
		{
			// The push scales with Acceleration, frame time and mass.
			_moveVelocity = transform.forward * moveDir * paramsManager.GetValue(TankParamsManager.TankPhysicalParam.Acceleration) * _frameTime * _tankController.rigidbody.mass;

			// When pushing against motion faster than 1, the tank brakes instead of adding force.
			if (_tankController.rigidbody.velocity.magnitude > 1f && Vector3.Dot(_moveVelocity.normalized, _tankController.rigidbody.velocity.normalized) < 0)
			{
				if (!_wheelsStopped)
					StopWheels(true);
			}
			else
			{
				if (_wheelsStopped)
					StopWheels(false);

				// Friction is 3 − speed/MaxSpeed, floored at 0. For example, MaxSpeed 10 at speed
				// 5 gives 2.5, and the drive force vanishes at three times MaxSpeed.
				float friction = _tankController.rigidbody.velocity.magnitude / -paramsManager.GetValue(TankParamsManager.TankPhysicalParam.MaxSpeed) + 3;
				
				if (friction < 0)
				{
					friction = 0;
				}

				// The dot product lies in [−1, 1], so after clamping this ranges from 0.5 when
				// pushing straight up to 1 on flat ground or downhill.
				float slopeFactor = 1f - Vector3.Dot(Vector3.up, _moveVelocity.normalized) * 0.5f;

				if (slopeFactor < 0f)
				{
					slopeFactor = 0f;
				}
				else if (slopeFactor > 1f)
				{
					slopeFactor = 1f;
				}

				_moveVelocity *= groundedWheels;

				// The sniper state cuts the drive force to 60%.
				_tankController.rigidbody.AddForce(_moveVelocity * friction * slopeFactor * (_weaponController.SniperState ? 0.6f : 1f));

				for (int i = 0; i < wheels.Length; i++)
				{
					wheels[i].motorTorque = moveDir;
				}
			}
		}
		else
		{
			if (!_wheelsStopped)
				StopWheels(true);
		}

		// Turns forward toward right by dir.x × RotateSpeed × the grounded flag × frame time, in
		// radians, cut to 45% in sniper state. A negative value turns away from right.
		_tankController.rigidbody.MoveRotation(
			Quaternion.LookRotation(
				Vector3.RotateTowards(
					transform.forward, 
					transform.right, 
					dir.x *
					paramsManager.GetValue(TankParamsManager.TankPhysicalParam.RotateSpeed) * groundedWheels *
					(_weaponController.SniperState ? 0.45f : 1f) *
					_frameTime, 
					1f
				),
				transform.up
			)
		);

		HeadRotate();

		MoveTracks(dir);
	}

	void MoveTracks(Vector2 direction)
	{
		Vector2 dir = direction;
		
		Vector2 trackSpeed = Vector2.zero;
		
		// Replaces the input y with the forward speed as a fraction of MaxSpeed.
		dir.y = Vector3.Dot(
			_tankController.rigidbody.velocity / paramsManager.GetValue(TankParamsManager.TankPhysicalParam.MaxSpeed), 
			_tankController.rigidbody.transform.forward
		);
		
		// Turning pulls the tracks toward opposite full speeds. For example, x = 0.5 with y = 0.2
		// gives 0.6 and −0.4.
		if (dir.x >= 0)
		{
			trackSpeed.x = Mathf.Lerp(dir.y, 1f, dir.x);
			trackSpeed.y = Mathf.Lerp(dir.y, -1f, dir.x);
		}
		else
		{
			trackSpeed.y = Mathf.Lerp(dir.y, 1f, -dir.x);
			trackSpeed.x = Mathf.Lerp(dir.y, -1f, -dir.x);
		}
		
		float mod = _tankController.rigidbody.velocity.magnitude / -paramsManager.GetValue(TankParamsManager.TankPhysicalParam.MaxSpeed) - Mathf.Abs(dir.x) * _TRACKMOVEKOEF;
		
		leftTrack.TrackMove(trackSpeed.x * mod);
		rightTrack.TrackMove(trackSpeed.y * mod);
	}

	public void MoveToPoint(float time = 5f, Vector3 point = default(Vector3))
	{
		_moveToPointTimer = time;
		_moveToPointPosition = point;
	}

	/// <summary>
	/// Stores a fraction of the current velocity (0.8 by default), which FixedUpdate restores once
	/// the body slows below it.
	/// </summary>
	public void RestoreVelocity(float koef = 0.8f)
	{
		_isRestoreVelocity = true;

		_restoreVelocity = _tankController.rigidbody.velocity * koef;
	}

	private void HeadRotate()
	{
		// Aims at a target chosen within 300 units from the bot or player list. With no target, it
		// aims 300 units straight ahead.
		MapActiveObject m = AutoTargetController.GetTarget(
			_targetingTransform,
			_isBot ? WorldController.EnemyTargets : WorldController.PlayerTargets,
			300f,
			_tankController
		);

		Vector3 targetPosition;
		
		if (m != null)
		{
			targetPosition = m.center;
		}
		else
		{
			targetPosition = _targetingTransform.position + _targetingTransform.forward * 300f;
		}

		if (_weaponController.CurrentWeapons.ContainsKey(Weapon.WeaponPlace.SpecialGun))
		{
			Transform rotatePoint = _weaponController.CurrentWeapons[Weapon.WeaponPlace.SpecialGun].WeaponObject.RotatePoint;

			_gunAngle = rotatePoint.localEulerAngles.NormolizedAngle();

			// Offsetting by the pivot-to-muzzle vector aims the pivot along the muzzle's offset
			// line. The turn step is three times RotateSpeed.
			rotatePoint.rotation = Quaternion.RotateTowards(
				rotatePoint.rotation,
				Quaternion.LookRotation(
					(targetPosition) + (
						rotatePoint.position - _weaponController.CurrentWeapons[Weapon.WeaponPlace.SpecialGun].WeaponObject.FirePoint.position
					) - rotatePoint.position,
					head.up
				),
				_weaponController.CurrentWeapons[Weapon.WeaponPlace.SpecialGun].WeaponObject.RotateSpeed * 3f * _frameTime
			);

			// Keeps only the pitch change, limited to RotateSpeed × frame time, and puts yaw and
			// roll back to their old values. For example, 30 × 0.02 allows 0.6 degrees per step.
			_gunAngle = rotatePoint.localEulerAngles.NormolizedAngle() - _gunAngle;
			
			float m1 = Mathf.Abs(_gunAngle.x) / (_weaponController.CurrentWeapons[Weapon.WeaponPlace.SpecialGun].WeaponObject.RotateSpeed * _frameTime);

			if (m1 > 1)
			{
				_gunAngle.x -= _gunAngle.x / m1;
			}
			else
			{
				_gunAngle.x = 0;
			}

			rotatePoint.localEulerAngles -= _gunAngle;
			_gunAngle = rotatePoint.localEulerAngles.NormolizedAngle();

			// Pitch is clamped between the y components of MinAngle and MaxAngle.
			if (_gunAngle.x > _weaponController.CurrentWeapons[Weapon.WeaponPlace.SpecialGun].WeaponObject.MaxAngle.y)
			{
				_gunAngle.x = _weaponController.CurrentWeapons[Weapon.WeaponPlace.SpecialGun].WeaponObject.MaxAngle.y;
			}
			else if (_gunAngle.x < _weaponController.CurrentWeapons[Weapon.WeaponPlace.SpecialGun].WeaponObject.MinAngle.y)
			{
				_gunAngle.x = _weaponController.CurrentWeapons[Weapon.WeaponPlace.SpecialGun].WeaponObject.MinAngle.y;
			}

			rotatePoint.localEulerAngles = _gunAngle;
		}

		if (_weaponController.CurrentWeapons.ContainsKey(Weapon.WeaponPlace.Machinegun))
		{
			Transform rotatePoint = _weaponController.CurrentWeapons[Weapon.WeaponPlace.Machinegun].WeaponObject.RotatePoint;
			
			// The machine gun aims at the camera's target point, seen from the special gun's fire
			// point (or the tank when there is none), at RotateSpeed with no clamp.
			targetPosition = TankCameraControll.GetTargetPoint(
				_weaponController.CurrentWeapons.ContainsKey(Weapon.WeaponPlace.SpecialGun) ? 
				_weaponController.CurrentWeapons[Weapon.WeaponPlace.SpecialGun].WeaponObject.FirePoint : 
				_tankController.rigidbody.transform
			);

			rotatePoint.rotation = Quaternion.RotateTowards(
				rotatePoint.rotation,
				Quaternion.LookRotation(
					(targetPosition) + (
						rotatePoint.position - _weaponController.CurrentWeapons[Weapon.WeaponPlace.Machinegun].WeaponObject.FirePoint.position
					) - rotatePoint.position,
					head.up
				),
				_weaponController.CurrentWeapons[Weapon.WeaponPlace.Machinegun].WeaponObject.RotateSpeed * _frameTime
			);
		}
	}

	private void StopWheels(bool val)
	{
		for (int i = 0; i < wheels.Length; i++)
		{
			// 8000 brakes the wheels; 0 releases them.
			wheels[i].brakeTorque = val ? 8000 : 0;
		}
		
		_wheelsStopped = val;
	}

	/// <summary>
	/// Writes sin(angle/2) times each nonzero axis component into the matching field, keeps old
	/// where the axis entry is 0, and sets w to cos(angle/2). For example, 90 degrees about (0,1,0)
	/// gives y ≈ 0.707 and w ≈ 0.707.
	/// </summary>
	public static Quaternion RotateAround(Quaternion old, float angle, Vector3 axis)
	{
		float rad = angle * Mathf.Deg2Rad;
		
		float s = Mathf.Sin(rad / 2);

		float c = Mathf.Cos(rad / 2);
		old.x = axis.x == 0f ? old.x : axis.x * s;
		old.y = axis.y == 0f ? old.y : axis.y * s;
		old.z = axis.z == 0f ? old.z : axis.z * s;
		old.w = c;

		return old;
	}

	public void DieExplosion()
	{
		// Gives the head its own 2000-mass rigidbody and blasts it from a point 1 to 1.5 below it,
		// randomly offset sideways, with radius 10.
		Rigidbody rig = head.GetComponent<Rigidbody>();
		
		if (rig == null)
		{
			rig = head.gameObject.AddComponent<Rigidbody>();
		}
		
		rig.mass = 2000;
		rig.AddExplosionForce(1000000, head.position - new Vector3(Random.Range(-1f, 1f), Random.Range(1f, 1.5f), Random.Range(-1f, 1f)), 10);

		for (int i = 0; i < wheels.Length; i++)
		{
			// Each wheel has a 60% chance of its spring dropping to 100, so the hull sags
			// unevenly.
			if (Random.value > 0.4f)
			{
				JointSpring js = wheels[i].suspensionSpring;
				js.spring = 100f;
				wheels[i].suspensionSpring = js;
			}
		}
	}

	/// <summary>
	/// Captured on a ResetDie that finds no head rigidbody, then restored after later deaths.
	/// </summary>
	private Vector3 _headBasePosition;

	public void ResetDie()
	{
		Rigidbody rig = head.GetComponent<Rigidbody>();
		
		if (rig != null)
		{
			rig.velocity = Vector3.zero;
			rig.angularVelocity = Vector3.zero;
			
			Destroy(rig);

			head.localPosition = _headBasePosition;
		}
		else
		{
			_headBasePosition = head.localPosition;
		}
		
		// The first call records wheel 0's spring; later calls give that spring back to every
		// wheel.
		if (!_defaultSpringGot)
		{
			_defaultWheelSpring = wheels[0].suspensionSpring;
			_defaultSpringGot = true;
		}
		else
		{
			for (int i = 0; i < wheels.Length; i++)
			{
				wheels[i].suspensionSpring = _defaultWheelSpring;
			}
		}
	}

	private JointSpring _defaultWheelSpring;
	private bool _defaultSpringGot;
}

/*
 * Drives an AI tank: its TankController reads a steering and throttle vector from here, and its
 * WeaponController fires on request. Init caches components once and must run before ReInit, which
 * resets state, creates the move-target holder and releases movement after one second. Each
 * LateUpdate ticks timers, picks the nearest visible target and aims with difficulty-scaled
 * scatter. When the behavior timer runs out, BehaviorCalculate scores the fight and CheckBehavior
 * picks a DuelistBehavior. CheckMoveTarget then places the destination, Move follows a NavMesh
 * path to it, and the guns fire when aimed and in range.
 */
using UnityEngine;
using UnityEngine.AI;
using System.Collections.Generic;
using DG.Tweening;

public class TankDuelist : MonoBehaviour, ITankDuelist
{
    /// <summary>
    /// Caches the TankController on first use, so this property works even before Init runs.
    /// </summary>
    public MapActiveObject MapActiveObject
    {
        get
        {
            if (_tankController == null)
                _tankController = GetComponent<TankController>();

            return _tankController;
        }
    }

    /// <summary>
    /// The same vector that the TankController reads through the callback given in ReInit: x steers
    /// and y is throttle.
    /// </summary>
    public Vector2 MoveDirection 
    {
        get
        {
            return _inputVector;
        }
    }

    /// <summary>
    /// Maximum range for choosing an attack target and for the line-of-sight rays in
    /// CheckAbaibleTarget.
    /// </summary>
    public float SeekDistance = 500f;
    /// <summary>
    /// Beyond this distance from the last known target position neither gun fires; it is also the
    /// length of the main gun's aiming ray.
    /// </summary>
    public float AttackDistance = 250f;

    public BotDifficultyParams Difficulty;
    public BotStrenght.BotBehaviorType BotBehaviorType;

    TankController _tankController;
    WeaponController _weaponController;

    /// <summary>
    /// Kept from Init and passed to the TankController again on every ReInit.
    /// </summary>
    int[] technologies;

    /// <summary>
    /// Holder object created in ReInit whose position is the current destination; Move steers
    /// toward it, and LateUpdate picks a new one once the tank is within 20 units.
    /// </summary>
    Transform _moveTarget;
    Vector2 _inputVector;
    float _brakeInput;

    /// <summary>
    /// The near factor slows the tank close to its destination, and the normal factor is set per
    /// behavior; Move uses the smaller of the two.
    /// </summary>
    float _nearSpeedKoef;
    float _normalSpeedKoef;

    /// <summary>
    /// Stays true until StartAction runs one second after ReInit; until then Move is skipped and
    /// the input stays at the zero that ReInit set.
    /// </summary>
    bool _stopped;

    /// <summary>
    /// These three count down each frame; once below zero, LateUpdate re-picks the attack target,
    /// re-scores the behavior or re-places the destination.
    /// </summary>
    float _checkAttackTargetTimer;
    float _checkBehaviorTimer;
    float _checkMoveTimer;
    /// <summary>
    /// Both count up: _hitTime adds a penalty in BehaviorCalculate while under one second.
    /// _lastTargetTime is the time without a target: aiming follows the last position below 5, the
    /// guns fire only at 1 or less, and sniping needs less than 3.
    /// </summary>
    float _hitTime;
    float _lastTargetTime;

    bool _initialized;

    MapActiveObject _currentAttackTarget;
    /// <summary>
    /// Last known target center, kept after the target is lost so that aiming and movement can
    /// still use it for a while.
    /// </summary>
    Vector3 _lastTargetPosition;

    enum DuelistBehavior 
    {
        AggresiveAttack = 0,
        SnipeShooting,
        SemiAttack,
        MoveAndAttack,
        MoveAround,
        Stay,
        MoveFree,
        RandomyRun,
        FastRun,
        HealthRun
    }

    DuelistBehavior _behaviorState;

    StaticNavigation _staticNavigation;

    /// <summary>
    /// Health values from the previous frame; the change per frame is what shortens
    /// _checkBehaviorTimer.
    /// </summary>
    float _lastTargetHealth;
    float _lastMyHealth;
    /// <summary>
    /// _mainShootDelay counts down to the next main-gun shot, and _machinegunLock counts down to
    /// when the machine gun may fire.
    /// </summary>
    float _mainShootDelay;
    float _machinegunLock;

    /// <summary>
    /// The current aim offset eases toward a new random offset, which is drawn again every second.
    /// </summary>
    Vector2 _shootScatter;
    Vector2 _shootScatterNew;
    float _shootScatterTimer;

    float _frameTime;

    /// <summary>
    /// Set by LockMind: _lockedState stops behavior re-scoring and _lockedShoot stops the target
    /// search.
    /// </summary>
    bool _lockedState;
    bool _lockedShoot;

    /// <summary>
    /// Pending delayed SniperOff call; it is killed when a later shot turns sniper state on again,
    /// so the old call cannot switch it off early.
    /// </summary>
    Tween _sniperOffTween;

    public void ReInit()
    {
        _inputVector = Vector2.zero;
        // The lambda hands the tank the live _inputVector, so later writes in Move take effect
        // without further calls; _tankController has to be cached by Init first.
        _tankController.Init(
            _tankController.PlayerParams,
            technologies,
            () => _inputVector,
            true,
            BotDifficulty.GetHealth(Difficulty.Difficulty),
            BotDifficulty.GetDamage(Difficulty.Difficulty));


        // Created only once, so repeated ReInit calls reuse the same holder object.
        if (_moveTarget == null)
            _moveTarget = new GameObject(name + "_moveTarget").transform;

        _nearSpeedKoef = 1.0f;
        _normalSpeedKoef = 0.7f;
        _checkAttackTargetTimer = 1.0f;
        _checkBehaviorTimer = 0f;
        _lastTargetHealth = 1.0f;
        _currentAttackTarget = null;
        _mainShootDelay = 3f;
        _machinegunLock = 3f;
        // Starting in Stay with a zero behavior timer makes the first active LateUpdate score the
        // situation at once.
        _behaviorState = DuelistBehavior.Stay;
        _lastMyHealth = 1f;

        _shootScatterTimer = 1f;

        _shootScatter = Vector3.zero;
        _shootScatterNew = Vector3.zero;

        _stopped = true;

        _hitTime = 1f;
        // A value of 5 counts as a long-lost target, so the turret starts out facing straight
        // ahead.
        _lastTargetTime = 5f;
        _checkMoveTimer = 1.0f;

        // The third argument makes the delay ignore the time scale; until the call runs, _stopped
        // keeps the tank still.
        DOVirtual.DelayedCall(1.0f, StartAction, true);
    }

    /// <summary>
    /// Only the string "Stay" changes the behavior; any other value keeps the current behavior but
    /// still locks it. With lockedShoot the target is dropped and no new one is looked for, so
    /// firing stops once _lastTargetTime passes 1 second.
    /// </summary>
    public void LockMind(string state, bool lockedShoot)
    {
        switch (state) 
        {
            case "Stay":
                _behaviorState = DuelistBehavior.Stay;
                break;
        }
        _lockedShoot = lockedShoot;

        _lockedState = true;

        if (lockedShoot)
            _currentAttackTarget = null;
    }

    public void UnLockMind()
    {
        _lockedState = false;
        _lockedShoot = false;
    }

    /// <summary>
    /// The body runs only once per component, so later calls with new difficulty, navigation or
    /// faction values are ignored.
    /// </summary>
    public void Init(PlayerParams playerParams, int[] technologies, BotDifficultyParams difficulty, StaticNavigation navigation, bool isPlayerFromDatabase, DestroybleObject.Faction faction = DestroybleObject.Faction.None)
    {
        if (!_initialized)
        {
            _tankController = GetComponent<TankController>();
            if (!isPlayerFromDatabase)
            {
                GetSkinCard(playerParams);
            }
            this.technologies = technologies;
            _tankController.PlayerParams = playerParams;
            _tankController.Name = _tankController.PlayerParams.Name;
            _tankController.ClanName = _tankController.PlayerParams.ClanName;
            _tankController.Type = DestroybleObject.ObjectType.Vechicle;
            _tankController.MyFaction = faction;

            _weaponController = GetComponent<WeaponController>();

            _staticNavigation = navigation;
            Difficulty = difficulty;

            _initialized = true;
        }
    }

    void GetSkinCard(PlayerParams player)
    {
    }

    void LateUpdate()
    {
        // An inactive tank skips everything, timer updates included.
        if (!_tankController.isActive)
            return;

        _frameTime = Time.deltaTime;
        _hitTime += _frameTime;
        _checkBehaviorTimer -= _frameTime;
        _checkMoveTimer -= _frameTime;
        _machinegunLock -= _frameTime;
        _mainShootDelay -= _frameTime;

        float dist = (transform.position - _moveTarget.position).magnitude;
        // Coming within 20 units of the destination picks the next one at once; Stay is left out
        // because its destination is the tank's own position.
        if (dist < 20.0f && _behaviorState != DuelistBehavior.Stay)
            CheckMoveTarget();


        _checkAttackTargetTimer -= _frameTime;
        // The timer is reset only when a target is found, so while there is none the search runs
        // every frame.
        if (!_lockedShoot && _checkAttackTargetTimer < 0f)
        {
            bool lastAttackTargetActive = _currentAttackTarget != null;
            _currentAttackTarget = GetAttackTarget();
            if (_currentAttackTarget != null)
            {
                _checkAttackTargetTimer = 1f;
                // On gaining a target after having none, the behavior is re-scored at once and the
                // machine gun waits 0.3 s plus five times the difficulty value.
                if (!lastAttackTargetActive)
                {
                    _checkBehaviorTimer = 0f;
                    _machinegunLock = 0.3f + 5f * BotDifficulty.GetDuelistDufficultyValue(Difficulty.Difficulty);
                }
            }
        }

        if (_currentAttackTarget != null)
        {
            _lastTargetPosition = _currentAttackTarget.center;
            if (Mathf.Abs(_lastTargetHealth - _currentAttackTarget.health) > 0.005f)
            {
                // Health changes speed up the next decision: a change of 0.1 takes 2 seconds off
                // the behavior timer.
                _checkBehaviorTimer -= Mathf.Abs(_lastTargetHealth - _currentAttackTarget.health) * 20f;
            }
            _lastTargetHealth = _currentAttackTarget.health;

            _lastTargetTime = 0f;
        }
        else
        {
            _lastTargetTime += _frameTime;
        }

        if (Mathf.Abs(_lastMyHealth - _tankController.health) > 0.005f)
            _checkBehaviorTimer -= Mathf.Abs(_lastMyHealth - _tankController.health) * 20f;

        _lastMyHealth = _tankController.health;

        _shootScatterTimer += _frameTime;
        if (_shootScatterTimer > 1f)
        {
            // The random offsets are scaled by the difficulty value, so a value of zero removes
            // the scatter.
            _shootScatterNew = new Vector3(Random.Range(-0.45f, 0.45f), Random.Range(-0.02f, 0.02f), Random.Range(-0.3f, 0.3f)) * BotDifficulty.GetDuelistDufficultyValue(Difficulty.Difficulty);
            _shootScatterTimer = 0f;
        }

        // The timer also serves as the lerp factor, so the offset moves toward the new draw over
        // each second.
        _shootScatter = Vector3.Lerp(_shootScatter, _shootScatterNew, _shootScatterTimer);

        if (_lastTargetTime < 5f)
        {
            // Points the aim at the last target position, then bends it sideways by the scatter;
            // in snipe mode only 70% of the offset is applied.
            _tankController.TargettingTransform.forward = (_lastTargetPosition - _tankController.TargettingTransform.position).normalized;
            _tankController.TargettingTransform.forward += _tankController.TargettingTransform.right * _shootScatter.x * (_behaviorState == DuelistBehavior.SnipeShooting ? 0.7f : 1f);
        }
        else
        {
            // With no recent target, the aim points 200 units ahead along the hull.
            _tankController.TargettingTransform.rotation = Quaternion.LookRotation(transform.position + transform.forward * 200f - _tankController.TargettingTransform.position, transform.up);
        }

        if (!_lockedState && _checkBehaviorTimer < 0f)
        {
            DuelistBehavior last = _behaviorState;
            _behaviorState = CheckBehavior();

            // A change of behavior forces a new destination in this same frame.
            if (last != _behaviorState)
                _checkMoveTimer = 0f;


            // Stay is reconsidered after 2 seconds and other behaviors after 12, unless health
            // changes shorten the wait.
            if (_behaviorState != DuelistBehavior.Stay)
                _checkBehaviorTimer = 12f;
            else
                _checkBehaviorTimer = 2f;


            // Entering snipe mode delays the first main-gun shot by the reload time plus a margin
            // that grows with the difficulty value.
            if (_behaviorState == DuelistBehavior.SnipeShooting)
                _mainShootDelay = _weaponController.ShotDelay(Weapon.WeaponPlace.SpecialGun) + 0.05f + 2f * BotDifficulty.GetDuelistDufficultyValue(Difficulty.Difficulty);


            // Sniper state follows snipe mode only when the difficulty value is above 0.1.
            if (BotDifficulty.GetDuelistDufficultyValue(Difficulty.Difficulty) > 0.1f)
                _weaponController.SniperState = _behaviorState == DuelistBehavior.SnipeShooting;
            else
                _weaponController.SniperState = false;
        }


        if (_checkMoveTimer <= 0f)
            CheckMoveTarget();



        if (!_stopped)
            Move();


        // The guns fire only while a target was held within the last second.
        if (_lastTargetTime <= 1f)
        {
            if (_mainShootDelay <= 0f)
                Shoot();

            // The machine gun fires only while the main gun still has more than its margin to
            // wait, so it stays quiet just before a main-gun shot, and only after _machinegunLock
            // has run out.
            if (_mainShootDelay > 0.1f + 2f * BotDifficulty.GetDuelistDufficultyValue(Difficulty.Difficulty) && _machinegunLock <= 0f)
                ShootMachinegun();
        }
    }

    void Move()
    {
        Vector3 moveTargetPos = _moveTarget.position;

        // Snipe mode only turns in place: throttle is zero and steering is the sideways part of
        // the direction to the destination, multiplied by 3 + 7 × Difficulty and clamped. At
        // Difficulty 0.5 a sideways part of 0.1 steers at 0.65.
        if (_behaviorState == DuelistBehavior.SnipeShooting)
        {
            _inputVector.y = 0;
            _inputVector.x = Vector3.Dot(transform.right, (moveTargetPos - transform.position).normalized);
            _inputVector.x *= (3.0f + 7.0f * Difficulty.Difficulty);

            if (_inputVector.x > 1f) _inputVector.x = 1f;
            else if (_inputVector.x < -1f) _inputVector.x = -1f;
            return;
        }

        NavMeshHit navHit;
        // The destination must lie within 2 units of the NavMesh; otherwise the tank stops.
        if (NavMesh.SamplePosition(moveTargetPos, out navHit, 2, 1))
            moveTargetPos = navHit.position;

        else
        {
            _inputVector.y = 0;
            _inputVector.x = 0;
            return;
        }

        NavMeshPath path = new NavMeshPath();
        // Corner 0 is the start position, so corner 1 is the next waypoint; with fewer than two
        // corners there is no usable path and the tank stops.
        if (!NavMesh.CalculatePath(transform.position, moveTargetPos, 1, path) || path.corners.Length < 2)
        {
            _inputVector.y = 0;
            _inputVector.x = 0;
            return;
        }

        float dist = (transform.position - moveTargetPos).magnitude;

        if (dist < 20)
        {
            // Slows the tank inside 20 units: at 9 units the factor is 0.5, and at 3 or less it is
            // 0. Above 15 units it is over 1, but the Min with _normalSpeedKoef caps it.
            _nearSpeedKoef = (dist - 3) / 12f;

            if (_nearSpeedKoef < 0)
            {
                _nearSpeedKoef = 0f;
            }
        }
        else
            _nearSpeedKoef = 1f;



        // A waypoint behind the tank gives a negative dot product, so the tank backs up instead of
        // turning around.
        _inputVector.y = Vector3.Dot(transform.forward, (path.corners[1] - transform.position).normalized) * Mathf.Min(_nearSpeedKoef, _normalSpeedKoef);
        _inputVector.x = Vector3.Dot(transform.right, (path.corners[1] - transform.position).normalized);
        // The steering gain is 2 + 3 × Difficulty before clamping to [-1, 1].
        _inputVector.x *= (2.0f + 3.0f * Difficulty.Difficulty);

        if (_inputVector.x > 1f) _inputVector.x = 1f;
        else if (_inputVector.x < -1f) _inputVector.x = -1f;
    }

    void Shoot()
    {
        float dist = (transform.position - _lastTargetPosition).magnitude;

        if (dist > AttackDistance)
            return;

        RaycastHit hitInfo;
        MapActiveObject preTarget = null;
        // Checks what the main barrel points at; a hit on any target other than this tank allows
        // the shot however the aim lies.
        if (Physics.Raycast(_weaponController.CurrentWeapons[Weapon.WeaponPlace.SpecialGun].WeaponObject.RotatePoint.position, 
            _weaponController.CurrentWeapons[Weapon.WeaponPlace.SpecialGun].WeaponObject.RotatePoint.forward, out hitInfo, AttackDistance, 2305))
        {
            preTarget = AutoTargetController.GetTarget(hitInfo.collider);
            if (preTarget == MapActiveObject)
                preTarget = null;
        }


        // Otherwise the barrel must match the aim direction to a dot product above 0.99, about 8
        // degrees.
        float accuracy = Vector3.Dot(_tankController.TargettingTransform.forward, _weaponController.CurrentWeapons[Weapon.WeaponPlace.SpecialGun].WeaponObject.FirePoint.forward);
        if (preTarget != null || accuracy > 0.99f)
        {
            float BaseDifficulty = BotDifficulty.GetBaseDifficulty();
            // With a negative base difficulty the shot is sometimes skipped and both guns are
            // paused. At a base value of -0.1, the roll in [0, 0.1] is above 0.04 about 60% of the
            // time.
            if (BaseDifficulty < -0.05f && Random.Range(0f, -BaseDifficulty) > 0.04f)
            {
                _mainShootDelay = 2.6f;
                _machinegunLock = 5f;
            }
            else
            {
                if (_behaviorState != DuelistBehavior.SnipeShooting)
                {
                    if (_behaviorState != DuelistBehavior.AggresiveAttack)
                    {
                        // Outside snipe and aggressive modes, a Difficulty above 0.9 can turn
                        // sniper state on for this shot; at 1.0 the roll in [0.9, 1.1] is below it
                        // half the time.
                        if (Difficulty.Difficulty > 0.9f && Random.Range(0.9f, 1.1f) < Difficulty.Difficulty)
                        {
                            if (_sniperOffTween != null)
                                _sniperOffTween.Kill();

                            _weaponController.SniperState = true;
                        }
                    }
                }
                // The delays are set only when ShotSpecial reports success; after a failure
                // _mainShootDelay stays at or below zero, so the shot is tried again on the next
                // frame.
                if (_weaponController.ShotSpecial(BotDifficulty.GetDamage(Difficulty.Difficulty)))
                {
                    if (_behaviorState == DuelistBehavior.SnipeShooting)
                        _mainShootDelay = _weaponController.ShotDelay(Weapon.WeaponPlace.SpecialGun) + 0.01f + 2.5f * BotDifficulty.GetDuelistDufficultyValue(Difficulty.Difficulty);

                    else
                    {
                        _mainShootDelay = _weaponController.ShotDelay(Weapon.WeaponPlace.SpecialGun) + 0.01f + 2.0f * BotDifficulty.GetDuelistDufficultyValue(Difficulty.Difficulty);
                        // Sniper state is turned off again 0.8 s after a shot made outside snipe
                        // mode.
                        _sniperOffTween = DOVirtual.DelayedCall(0.8f, SniperOff, true);
                    }

                    _machinegunLock = 5f * BotDifficulty.GetDuelistDufficultyValue(Difficulty.Difficulty);
                }
                else
                {
                    SniperOff();
                }
            }
        }
    }

    /// <summary>
    /// Leaves sniper state on while the behavior is SnipeShooting, so delayed calls from earlier
    /// shots cannot cancel it.
    /// </summary>
    void SniperOff()
    {
        if (_behaviorState != DuelistBehavior.SnipeShooting)
        {
            _weaponController.SniperState = false;
        }
    }

    void ShootMachinegun()
    {
        float dist = (transform.position - _lastTargetPosition).magnitude;

        if (dist > AttackDistance || BotDifficulty.GetBaseDifficulty() < -0.03f)
            return;

        float accuracy = Vector3.Dot(_tankController.TargettingTransform.forward, _weaponController.CurrentWeapons[Weapon.WeaponPlace.Machinegun].WeaponObject.FirePoint.forward);
        // Fires when aimed to within a dot product of 0.98, or at any aim when the target is
        // closer than 15 units.
        if (accuracy > 0.98f || dist < 15f)
            _weaponController.ShotMachinegun(BotDifficulty.GetDamage(Difficulty.Difficulty));
    }

    void StartAction()
    {
        _stopped = false;
    }

    /// <summary>
    /// Keeps the current target only on a 10% roll, and only if it is active and visible. Otherwise
    /// it scans the faction list for the nearest active, visible object within SeekDistance other
    /// than this tank, and returns null if none qualifies.
    /// </summary>
    MapActiveObject GetAttackTarget()
    {
        if (_currentAttackTarget != null && _currentAttackTarget.isActive)
            if (Random.value > 0.9f && CheckAbaibleTarget(_currentAttackTarget))
                return _currentAttackTarget;

        List<MapActiveObject> targets;

        // Friend-faction tanks search PlayerTargets; Enemy and any other faction search
        // EnemyTargets.
        switch (_tankController.faction)
        {
            case DestroybleObject.Faction.Enemy:
                targets = WorldController.EnemyTargets;
                break;
            case DestroybleObject.Faction.Friend:
                targets = WorldController.PlayerTargets;
                break;
            default:
                targets = WorldController.EnemyTargets;
                break;
        }

        MapActiveObject result = null;
        float dist = SeekDistance;
        for (int i = 0; i < targets.Count; i++)
        {
            if (!targets[i].isActive || targets[i] == _tankController)
                continue;

            if (!CheckAbaibleTarget(targets[i]))
                continue;

            Vector3 targetDir = targets[i].center - _tankController.center;
            float tDist = targetDir.magnitude;

            // The strict comparison keeps the earlier entry when two distances are equal.
            if (tDist < dist)
            {
                result = targets[i];
                dist = targetDir.magnitude;
            }
        }

        return result;
    }

    /// <summary>
    /// A target within 10 units counts as visible without any ray. Up to SeekDistance, up to three
    /// rays are tried: from the tank center, from 10 units toward the target, and from the aiming
    /// transform. The first ray that hits anything decides, and the target is visible only if that
    /// hit is one of its own colliders.
    /// </summary>
    bool CheckAbaibleTarget(MapActiveObject target)
    {
        Vector3 dir = target.center - _tankController.center;
        RaycastHit hitInfo;
        float dist = dir.magnitude;
        if (dist < 10f)
            return true;

        if (dir.magnitude < SeekDistance)
        {
            if (!Physics.Raycast(_tankController.center, dir, out hitInfo, SeekDistance, 18689))
            {
                if (!Physics.Raycast(_tankController.center + dir.normalized * 10f, dir, out hitInfo, SeekDistance, 18689))
                {
                    if (!Physics.Raycast(_tankController.TargettingTransform.position, target.center - _tankController.TargettingTransform.position, out hitInfo, SeekDistance, 18689))
                    {
                        return false;
                    }
                }
            }

            if (target.HasCollider(hitInfo.collider))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Scores the fight, higher meaning more aggressive in CheckBehavior. Example: own health 0.8,
    /// last target health 0.5, a target held within 5 s and a type other than Fearful give 0.8 −
    /// 0.5 + 0.4 = 0.7, which leads to AggresiveAttack.
    /// </summary>
    float BehaviorCalculate()
    {
        float result = 0f;

        // More than 5 s without a target at under half health returns -0.6, which CheckBehavior
        // turns into HealthRun.
        if (_lastTargetTime > 5f && _tankController.health < 0.5f)
            return -0.6f;

        // The Agressive type scores from 0.4 to 0.6 with a target, so it switches between sniping
        // and direct attack, and 0.4 without a target.
        if (BotBehaviorType == BotStrenght.BotBehaviorType.Agressive)
        {
            if (_currentAttackTarget != null)
                return 0.4f + Random.Range(0f, .2f);

            return 0.4f;
        }

        result += _tankController.health;
        result -= _lastTargetHealth;

        // A hit within the last second takes off up to 0.125.
        if (_hitTime < 1f)
            result -= (1f - _hitTime) / 8f;

        if (_currentAttackTarget != null && BotBehaviorType != BotStrenght.BotBehaviorType.Fearful && _lastTargetTime < 5f)
            result += 0.4f;

        return result;
    }

    DuelistBehavior CheckBehavior()
    {
        float bhValue = BehaviorCalculate();

        if (bhValue < -0.55f)
        {
            return DuelistBehavior.HealthRun;
        }

        if (bhValue < -0.2f)
        {
            if (Random.value > 0.5f)
                return DuelistBehavior.FastRun;

            return DuelistBehavior.RandomyRun;
        }


        // Close fights with a health gap over 0.15 lead to a repositioning move on a one-in-four
        // roll. Scores at or below zero always take it, and positive scores must pass a second
        // roll that gets harder as the score nears 0.3. Of these moves, MoveFree takes 38%, Stay
        // 7% and MoveAround 55%; a failed roll falls through to the checks below.
        if (bhValue < 0.2f && Mathf.Abs(_tankController.health - _lastTargetHealth) > 0.15f && Random.value > 0.75f)
        {
            if (bhValue <= 0 || Random.Range(bhValue, 0.3f) < Random.Range(0f, 0.3f))
            {
                float things = Random.value;
                if (things < 0.38f)
                {
                    return DuelistBehavior.MoveFree;
                }
                else if (things < 0.45f)
                {
                    return DuelistBehavior.Stay;
                }
                else
                {
                    return DuelistBehavior.MoveAround;
                }
            }
        }


        // Below 0.5 the bot snipes if it held a target in the last 3 seconds, and roams otherwise.
        if (bhValue < 0.5f)
        {
            if (_currentAttackTarget != null && _lastTargetTime < 3f)
            {
                return DuelistBehavior.SnipeShooting;
            }

            return DuelistBehavior.MoveFree;
        }

        // A base difficulty below -0.1 turns an attack score into roaming.
        if (BotDifficulty.GetBaseDifficulty() < -0.1f)
        {
            return DuelistBehavior.MoveFree;
        }

        return DuelistBehavior.AggresiveAttack;
    }

    void CheckMoveTarget()
    {
        switch (_behaviorState)
        {
            case DuelistBehavior.Stay:
                _moveTarget.position = transform.position;
                _checkMoveTimer = 1f;
                return;

            case DuelistBehavior.AggresiveAttack:
                _normalSpeedKoef = 1.0f;

                _moveTarget.position = _lastTargetPosition;

                _checkMoveTimer = 1.0f;
                return;

            case DuelistBehavior.SnipeShooting:
                // Move only turns the tank in this mode, so this destination just swings the hull
                // toward the enemy or holds it still.
                _moveTarget.position = _lastTargetTime < 3f ? _lastTargetPosition : transform.position;
                _checkMoveTimer = 1.0f;
                return;

            case DuelistBehavior.HealthRun:
                _normalSpeedKoef = 1f;

                // Picks the health pickup with the lowest score: its distance from the tank, minus
                // its distance from the enemy when the enemy was seen within 5 s, which favors
                // pickups away from the enemy. Example: a pickup 50 away and 30 from the enemy
                // scores 20 and beats one 40 away and 10 from the enemy, which scores 30.
                if (CollectableItemsController.ActiveItems.Count > 0)
                {
                    List<Vector3> localSpotsPoints = new List<Vector3>();

                    for (int i = 0; i < CollectableItemsController.ActiveItems.Count; i++)
                    {
                        if (CollectableItemsController.ActiveItems[i].Type == CollectableItem.CollectableType.Health)
                        {
                            localSpotsPoints.Add(CollectableItemsController.ActiveItems[i].transform.position);
                        }
                    }

                    if (localSpotsPoints.Count > 0)
                    {
                        int nearest = 0;
                        float navDist = (transform.position - localSpotsPoints[0]).magnitude;

                        for (int i = 0; i < localSpotsPoints.Count; i++)
                        {
                            float newDist = (transform.position - localSpotsPoints[i]).magnitude;

                            if (_lastTargetTime < 5f)
                                newDist -= (_lastTargetPosition - localSpotsPoints[i]).magnitude;

                            if (newDist < navDist)
                            {
                                nearest = i;
                                navDist = newDist;
                            }
                        }

                        _moveTarget.position = localSpotsPoints[nearest];
                        _checkMoveTimer = 10f;
                    }
                    else
                    {
                        // With no health pickup, the behavior itself becomes FastRun until the
                        // next re-scoring.
                        _behaviorState = DuelistBehavior.FastRun;
                        CheckMoveTarget();
                    }
                }
                else
                {
                    _behaviorState = DuelistBehavior.FastRun;
                    CheckMoveTarget();
                }
                    

                return;

            case DuelistBehavior.FastRun:
                _normalSpeedKoef = 1f;

                Vector3 stateDir;

                // Flees away from the enemy, or away from the navigation center when no enemy was
                // seen recently; RandomyRun differs only in the last GetFreePoint argument.
                if (_lastTargetTime < 5f)
                    stateDir = transform.position - _lastTargetPosition;
                else
                    stateDir = transform.position - _staticNavigation.Center.position;

                stateDir = _staticNavigation.GetFreePoint(transform.position, 20f, 80f, stateDir, 0.7f);

                _moveTarget.position = stateDir;

                _checkMoveTimer = 10f;
                break;
            case DuelistBehavior.RandomyRun:

                _normalSpeedKoef = 1f;

                Vector3 stateDir2;

                if (_lastTargetTime < 5f)
                    stateDir2 = transform.position - _lastTargetPosition;
                else
                    stateDir2 = transform.position - _staticNavigation.Center.position;

                stateDir2 = _staticNavigation.GetFreePoint(transform.position, 20f, 80f, stateDir2, 0.55f);

                _moveTarget.position = stateDir2;

                _checkMoveTimer = 10f;
                break;

            case DuelistBehavior.MoveFree:
                _normalSpeedKoef = 0.75f;

                // Uses the hull's forward direction, with a random last argument between 0.4 and
                // 0.9.
                Vector3 point = _staticNavigation.GetFreePoint(transform.position, 20f, 80f, transform.forward, Random.Range(0.4f, 0.9f));

                _moveTarget.position = point;

                _checkMoveTimer = 10f;
                break;



            case DuelistBehavior.MoveAround:
                _normalSpeedKoef = 0.75f;

                Vector3 point2 = _staticNavigation.GetRound(transform.position, 20f, 200f, transform.forward, .75f);

                _moveTarget.position = point2;

                _checkMoveTimer = 10f;
                break;

            case DuelistBehavior.MoveAndAttack:
                // The speed factor grows with Difficulty: 0.6 at 0 and 1.0 at 1.
                _normalSpeedKoef = 0.6f + 0.4f * Difficulty.Difficulty;
                Vector3 stateDir3;

                // Heads toward the enemy or the navigation center, the opposite of the flee
                // states.
                if (_lastTargetTime < 5f)
                    stateDir3 = _lastTargetPosition - transform.position;
                else
                    stateDir3 = _staticNavigation.Center.position - transform.position;
                stateDir3 = _staticNavigation.GetRound(transform.position, 20f, 200f, stateDir3, 0.65f);

                _moveTarget.position = stateDir3;

                _checkMoveTimer = 10f;
                break;


            case DuelistBehavior.SemiAttack:
                _normalSpeedKoef = 0.6f + 0.4f * Difficulty.Difficulty;
                Vector3 stateDir4;

                if (_lastTargetTime < 5f)
                    stateDir4 = _lastTargetPosition - transform.position;
                else
                    stateDir4 = _staticNavigation.Center.position - transform.position;

                stateDir4 = _staticNavigation.GetFreePoint(transform.position, 20f, 80f, stateDir4, 0.4f);

                _moveTarget.position = stateDir4;

                _checkMoveTimer = 10f;
                break;
        }
    }
}

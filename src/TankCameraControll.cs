/*
 * Third-person camera rig that follows a tank. Init connects the tank controller, the auto-target
 * controller and the rig transforms. FixedUpdate does nothing until Init has run. Each physics
 * step moves the rig toward the follow point, pulls the camera in front of obstacles, turns the
 * rig toward the tank's heading and sets the pivot's pitch, in that order. Drag handlers and the
 * shooting-button correction store a screen-scaled drag vector and usage flags. ZoomAction
 * switches a binocular view by moving the camera to another parent and tweening zoom and pose.
 */
using System;
using UnityEngine;
using DG.Tweening;
using UnityEngine.EventSystems;

public class TankCameraControll : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler
{
    public float SensetiveInputKoef = 300;
    public AnimationCurve SensetiveCurva;

    public float MAX_X = 25;
    public float MIN_X = -30;
    public float AUTO_TARGET_ANGLE = 10;
    public float MAX_DRAG_SPEED = 20;

    public bool AutoTargetDisable;

    private const float _AUTOFOLLOWSPEED = 30.000002f;

    private const float _RETURN_DELAY = 1.5f;

    private const int _DRAGMASSCOUNT = 5;
    private float[] _dragMass = new float[_DRAGMASSCOUNT];
    private float DragIncrementKoef = 0;
    private const float _CAMERABASEZOOM = 60f;
    public AnimationCurve ZoomCurva;
    public AnimationCurve TestCurve;

    private bool zoomIsActive = false;

    /// <summary>
    /// The field of view is the zoom curve's value times 60. For example, if the curve returns 0.5
    /// at zoom 3, the view is 30 degrees.
    /// </summary>
    public float CameraZoom
    {
        get => _cameraZoom;
        set
        {
            _cameraZoom = value;
            _camera.fieldOfView = ZoomCurva.Evaluate(_cameraZoom) * _CAMERABASEZOOM;
        }
    }

    public bool ZoomIsActive
    {
        get => zoomIsActive;
        // Each change is reported to the callback passed to Init.
        private set
        {
            zoomIsActive = value;
            if (onZoomChange != null)
                onZoomChange(value);
        }

    }

    public Transform CameraTransform
    {
        get { return _currentCamera; }
    }

    public Transform CameraRotate
    {
        get { return _cameraRotation; }
    }

    public Vector3 forward
    {
        get { return _currentCamera.forward; }
    }

    public Vector3 targetPoint
    {
        get
        {
            RaycastHit hit;
            float distance = 1000;
            // Casts from the camera pivot against layers 0, 11 and 14. It returns the hit point,
            // or the point 1000 units ahead when nothing is hit.
            if (Physics.Raycast(_currentCamera.position, _currentCamera.forward, out hit, distance, 1 << 14 | 1 << 11 | 1 << 0))
            {
                distance = hit.distance;
            }
            return _currentCamera.position + _currentCamera.forward * distance;
        }
    }

    private Transform _cameraTransform;
    private Transform _cameraRotation;
    private Transform _currentCamera;
    private Camera _camera;

    private TankController _mechController;

    private Transform _followTarget;
    private Vector3 _followSpeed;

    private Vector3 _cameraBasePosition;
    private float _cameraDistance;

    private AutoTargetController _autoTargetController;

    private Vector3 _lastDragSpeed;
    private int _dragMassIter;
    private float _dragMassSumm;

    private Vector3 _currentDragVector;
    private float _dragKoef;
    private bool _dragged;

    public Vector3 CameraDragVector
    {
        get { return _currentDragVector; }
    }

    private Vector2 _pointerPosition;
    private Touch _currentTouch;

    private Vector3 _followPosition;

    private float _freezAngle;

    private float _cameraZoom;

    private float _returnTimer = 0;

    private bool _lockReturn = false;
    public bool LockReturn
    {
        get => _lockReturn;
        // Setting this to true also restarts _returnTimer at 1.5 seconds.
        set
        {
            _lockReturn = value;
            if (_lockReturn)
                _returnTimer = _RETURN_DELAY;
        }
    }

    private bool _lockAutoTarget = false;

    private bool _targetIsUp = false;

    private float _targetMiss = 0;

    public Camera Camera
    {
        get { return _camera; }
    }

    public bool isUse
    {
        get;
        private set;
    }

    public bool OneFrameUse
    {
        get;
        private set;
    }

    private bool _initialized = false;

    private Sequence _zoomSequence;

    private Action<bool> onZoomChange;

    public void Init(TankController mechController, AutoTargetController autoTargetController, Transform cameraTransform, 
        Action<bool> onZoomChange)
    {
        this.onZoomChange = onZoomChange;
        _autoTargetController = autoTargetController;
        _autoTargetController.ResetTarget();

        _mechController = mechController;
		_followTarget = _mechController.CameraRotatePoint;

        _cameraTransform = cameraTransform;
        // The rig is expected to have the pitch pivot as its first child. The scene camera's
        // parent becomes the pivot that zoom and collision work on.
        _cameraRotation = _cameraTransform.GetChild(0);
        _cameraRotation.localEulerAngles = Vector3.zero;

        _camera = StaticController.Camera;
        _currentCamera = _camera.transform.parent;

        _followSpeed = Vector3.zero;

        _cameraTransform.position = _followTarget.position;
        _cameraTransform.eulerAngles = _followTarget.eulerAngles;

        _currentCamera.position = _mechController.CameraPosition.transform.position;
        _currentCamera.eulerAngles = _mechController.CameraPosition.transform.eulerAngles;

        // CollisionCheck scales this local offset and measures casts against its length.
        _cameraBasePosition = _currentCamera.transform.localPosition;
        _cameraDistance = _cameraBasePosition.magnitude;

        _returnTimer = 0;
        _targetMiss = 0;
        isUse = false;
        OneFrameUse = false;
        _freezAngle = MAX_X;
        _camera.farClipPlane = 900;

        if (_zoomSequence != null)
            _zoomSequence.Kill();

        CameraZoom = 1;
        ZoomIsActive = false;

        DragIncrementKoef = 0;

        _lockAutoTarget = true;
        // Blocks auto-targeting for one second after each Init.
        DOVirtual.DelayedCall(1, () => { _lockAutoTarget = false; });

        _targetIsUp = true;
        _initialized = true;
    }

    private void FixedUpdate()
    {
        if (!_initialized)
            return;

        _followPosition = _followTarget.position;

        // When the tank is upside down, the follow point is moved against its up vector by twice
        // its local height, so the camera stays on the same side of the hull.
        if (Vector3.Dot(_followTarget.up, Vector3.up) < 0)
        {
            _followPosition -= _followTarget.up * _followTarget.localPosition.y * 2;
        }

        FollowPosition();
        CollisionCheck();
        FollowRotation();
        ClampCameraRotate();
    }

    private void FollowPosition()
    {
        // Damped follow: each step keeps half the previous speed and adds half the remaining gap.
        // For a still target 10 units away, the rig moves 5, then 5, then overshoots by 2.5, and
        // then settles in shrinking swings.
        _followSpeed = _followSpeed / 2 + (_followPosition - _cameraTransform.position) / 2;
        _cameraTransform.position += _followSpeed;
    }

    private void FollowRotation()
    {
        Vector3 followUp = _followTarget.up;

        float angle = Vector3.Dot(_followTarget.up, Vector3.up);

        // The ±0.1 band stops the upside-down flag from flickering while the tank lies on its
        // side.
        if (_targetIsUp)
        {
            if (angle < -0.1f)
            {
                _targetIsUp = false;
            }
        }
        else
        {
            if (angle > 0.1f)
            {
                _targetIsUp = true;
            }
        }

        if (!_targetIsUp)
        {
            followUp *= -1;
        }

        // At Unity's default fixed step of 0.02 s, each step closes 30% of the remaining rotation,
        // or 60% while zoomed.
        _cameraTransform.rotation = Quaternion.Slerp(_cameraTransform.rotation,
            Quaternion.LookRotation(_followTarget.forward, followUp), (ZoomIsActive ? 20f : 10f) * _RETURN_DELAY * Time.fixedDeltaTime);

        if (ZoomIsActive)
            _camera.transform.rotation = Quaternion.Slerp(_camera.transform.rotation,
                Quaternion.LookRotation(_mechController.BinocularsTransform.forward, followUp), 15 * Time.fixedDeltaTime);
    }

    public void Reset()
    {
        if (_zoomSequence != null)
            _zoomSequence.Kill();

        _followSpeed = Vector3.zero;
        _cameraTransform.position = _followTarget.position;
        _cameraTransform.rotation = Quaternion.LookRotation(_followTarget.forward, _followTarget.up);
        CameraZoom = 1;
        // Puts the camera back under its normal pivot with zero local pose, undoing any zoom
        // reparenting.
        _camera.transform.parent = _currentCamera;
        _camera.transform.localPosition = Vector3.zero;
        _camera.transform.localEulerAngles = Vector3.zero;
        _autoTargetController.ResetTarget();
        ZoomIsActive = false;
        _cameraRotation.rotation = Quaternion.LookRotation(_followTarget.forward, _cameraTransform.up);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        isUse = true;
        LockReturn = true;
        _autoTargetController.ResetTarget();
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        isUse = false;
        LockReturn = false;
    }

    public void OnDrag(PointerEventData eventData)
    {
        // Swaps the axes so vertical motion drives pitch and horizontal motion drives yaw.
        // Dividing by screen width keeps values the same across resolutions: 54 px on a 1080-wide
        // screen with a factor of 300 gives 15.
        _currentDragVector = new Vector3(-eventData.delta.y, eventData.delta.x, 0) / Screen.width * SensetiveInputKoef;
        _dragged = true;
    }

    private void CollisionCheck()
    {
        RaycastHit hit;

        // A 0.1-radius sphere is cast from the follow point toward the camera. A hit at half the
        // base distance halves the camera's local offset.
        if (Physics.SphereCast(_followPosition, 0.1f, _currentCamera.position - _followPosition, out hit, _cameraDistance, 1 << 14 | 1 << 11 | 1 << 0))
        {
            _currentCamera.localPosition = _cameraBasePosition * (hit.distance / _cameraDistance);
        }
        else
        {
            _currentCamera.localPosition = _cameraBasePosition;
        }
    }

    private void ClampCameraRotate()
    {
        var sourceAngle = _cameraRotation.localEulerAngles;
        var target = _currentCamera.forward;

        // When the camera looks below the horizon by some angle, the pivot pitch is MAX_X minus
        // half that angle. At 20 degrees down and MAX_X 25, the pitch is 15. Otherwise the pitch
        // is MAX_X, and the other angles are kept.
        if (target.y < 0)
        {
            target.y = 0;
            var angle = Vector3.Angle(_currentCamera.forward, target);
            _freezAngle = MAX_X - angle / 2;
        }
        else
        {
            _freezAngle = MAX_X;
        }

        sourceAngle.x = _freezAngle;

        _cameraRotation.localEulerAngles = sourceAngle;
    }

    /// <summary>
    /// Same cast as targetPoint, but from any given transform.
    /// </summary>
    public static Vector3 GetTargetPoint(Transform targetingTransform)
    {
        RaycastHit hit;
        float distance = 1000;
        if (Physics.Raycast(targetingTransform.position, targetingTransform.forward, out hit, distance, 1 << 14 | 1 << 11 | 1 << 0))
        {
            distance = hit.distance;
        }
        return targetingTransform.position + targetingTransform.forward * distance;
    }

    public void CorrectCameraByShootingButton(Vector2 correction)
    {
        // Uses the same scaling as OnDrag and also sets OneFrameUse.
        _currentDragVector = new Vector3(-correction.y, correction.x, 0) / Screen.width * SensetiveInputKoef;
        _dragged = true;
        OneFrameUse = true;
    }

    public void ZoomAction()
    {
        // Each duration comes from the current zoom, so toggling in the middle of a tween reverses
        // it from where it stopped in a shorter time.
        if (_zoomSequence != null)
            _zoomSequence.Kill();

        if (zoomIsActive)
        {
            // Zooming out from 3 takes (3 - 1) / 2 = 1 second. The camera is reparented first, and
            // its local position and rotation are then tweened to zero.
            var zoomTime = (CameraZoom - 1) / 2;

            _zoomSequence = DOTween.Sequence();

            _zoomSequence.Append(DOTween.To(() => CameraZoom, x => CameraZoom = x, 1, zoomTime));
            _camera.transform.parent = _currentCamera;
            _zoomSequence.Join(_camera.transform.DOLocalMove(Vector3.zero, zoomTime));
            _zoomSequence.Join(_camera.transform.DOLocalRotate(Vector3.zero, zoomTime));
        }
        else
        {
            // Zooming in from 1 takes 1 second. Only the position is tweened here, because
            // FollowRotation aims the camera at the binoculars while zoomed.
            var zoomTime = (3 - CameraZoom) / 2;
            
            _zoomSequence = DOTween.Sequence();
            
            _zoomSequence.Append(DOTween.To(() => CameraZoom, x => CameraZoom = x, 3, zoomTime));
            _camera.transform.parent = _cameraRotation;
            _zoomSequence.Join(_camera.transform.DOLocalMove(Vector3.zero, zoomTime));
        }

        // Flipping the flag reports the change to the Init callback, and the fight UI then shows
        // or hides the binocular overlay.
        ZoomIsActive = !ZoomIsActive;

        WorldController.FightUi.ShowBinoculars(ZoomIsActive);
    }
}

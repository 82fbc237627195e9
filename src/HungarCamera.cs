/*
 * Orbit camera for a tank view: the camera hangs off RotatePoint at a local offset, and rotating
 * RotatePoint swings it around. Pointer down and up switch between user control, where drags
 * rotate directly and feed a smoothed velocity, and idle, where Update eases pitch velocity to
 * zero and yaw velocity towards a steady RotateSpeed spin. After each rotation pitch is clamped
 * and a sphere cast pulls the camera in front of obstacles. Named presets in CameraPositions are
 * tweened in over one second, also through a static entry point, and a preset can lock rotation.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;

public class HungarCamera : MonoBehaviour, IDragHandler, IPointerDownHandler, IPointerUpHandler
{
	public float Acceleration = 0.01f;

	public float MaxSpeed = 20;
	public float RotateSpeed = 2;

	public Transform RotatePoint;
	public Transform CameraTransform;
	
	public CameraPositionParams[] CameraPositions;
	
	public float MinAngleX = -20;
    public float MaxAngleX = 20;

    public float DragKoef = 0.1f;

	public float CameraSize = 0.2f;
	public float MinDistance = 2;
	public Texture2D ColorCorrection = null;

	/// <summary>
	/// Degrees per frame added to RotatePoint's local Euler angles; x is pitch, y is yaw.
	/// </summary>
	private Vector3 _rotateVelocity = Vector3.zero;
	private bool _isUse = false;

	private float _rotateVelositySign;

	/// <summary>
	/// Pivot-to-camera length at startup, used as the sphere cast's range and as the divisor that
	/// scales _cameraBasePosition.
	/// </summary>
	private float _cameraDistance;
	/// <summary>
	/// Unscaled local camera offset; CollisionCheck shortens it each frame and MovePosition tweens
	/// it.
	/// </summary>
	private Vector3 _cameraBasePosition;

	private Sequence _movePositionSequence;
    
    private static HungarCamera _instance;
    
    void Start()
	{
		if (ColorCorrection != null)
		{
			AmplifyColorEffect colorEffect = CameraTransform.GetComponentInChildren<AmplifyColorEffect>(true);
			if (colorEffect != null)
			{
				colorEffect.LutTexture = ColorCorrection;
			}
		}
        
		_cameraDistance = (RotatePoint.position - CameraTransform.position).magnitude;
        _cameraBasePosition = CameraTransform.localPosition;
	    // Deactivates the camera object held by StaticController while this view runs.
	    StaticController.Camera.gameObject.SetActive(false);
        // Registers as the instance MovePositionStatic forwards to; OnDestroy clears it.
        _instance = this;

	    _dragged = false;
	    // Update reads _currentCameraPositionParams on the first frame, so CameraPositions needs a
	    // Center entry for it to be set here.
	    MovePositionStatic(CameraPositionType.Center);
    }
    /// <summary>
    /// Set by OnDrag and cleared by Update; a held pointer with no drag that frame halves the
    /// velocity, so holding still bleeds off speed.
    /// </summary>
    bool _dragged = false;

    CameraPositionParams _currentCameraPositionParams;
	void Update()
	{
		// Locked presets zero the velocity but still run collision so the camera stays clear of
		// geometry while the preset tween moves it.
		if (_currentCameraPositionParams.LockRotation)
		{
			_rotateVelocity = Vector3.zero;
			CollisionCheck();
			return;
		}
		if (!_isUse)
		{
			// Pitch velocity shrinks by Acceleration per frame until within one step of zero, then
			// snaps to 0.
			if (Mathf.Abs(_rotateVelocity.x) > Acceleration)
			{
				_rotateVelocity.x -= Acceleration * Mathf.Sign(_rotateVelocity.x);
			}
			else
			{
				_rotateVelocity.x = 0;
			}

			// Yaw velocity steps by Acceleration towards RotateSpeed in its current direction:
			// with RotateSpeed 2 and Acceleration 0.01, a drag leaving y at 5 slows 0.01 per frame
			// until within 0.01 of 2, then holds 2; Mathf.Sign gives 1 for zero, so a still camera
			// spins positive.
			_rotateVelositySign = Mathf.Sign(_rotateVelocity.y);
			
			if (Mathf.Abs(_rotateVelocity.y - RotateSpeed * _rotateVelositySign) > Acceleration)
			{
				_rotateVelocity.y -= Acceleration * Mathf.Sign(_rotateVelocity.y - RotateSpeed * _rotateVelositySign);
			}
			else
			{
				_rotateVelocity.y = RotateSpeed * _rotateVelositySign;
			}

			RotatePoint.localEulerAngles += _rotateVelocity;
			CheckAngle();
			CollisionCheck();
		}
		else
		{
		    if (!_dragged)
		    {
		        _rotateVelocity *= 0.5f;
		    }
		    else
		    {
		        _dragged = false;
		    }
        }
	}

    public void OnDrag(PointerEventData eventData)
    {
	    if (_currentCameraPositionParams.LockRotation) return;
		// Vertical drag pitches and horizontal drag yaws, scaled by DragKoef and divided by screen
		// width so the same fraction of the screen turns the same amount at any resolution; the
		// vector is then capped at MaxSpeed.
		Vector3 velocity = new Vector3(eventData.delta.y, eventData.delta.x) * DragKoef / Screen.width;
		if (velocity.magnitude > MaxSpeed)
		{
			velocity *= MaxSpeed / velocity.magnitude;
		}

		RotatePoint.localEulerAngles += velocity;
		CheckAngle();
		CollisionCheck();

		// Blends the drag into the velocity so releasing the pointer keeps momentum.
		_rotateVelocity = (_rotateVelocity * 0.5f) + (velocity * 0.5f);
	    _dragged = true;
    }

    void CheckAngle()
    {
		Vector3 euler = RotatePoint.localEulerAngles;
		euler = Utils.NormolizedAngle(euler);
		if (euler.x < MinAngleX)
		{
			euler.x = MinAngleX;
		}
		else if (euler.x > MaxAngleX)
		{
			euler.x = MaxAngleX;
		}
		RotatePoint.localEulerAngles = euler;
    }

    void CollisionCheck()
    {
        RaycastHit hit;
		// Casts a sphere of radius CameraSize from the pivot towards the camera, up to the startup
		// distance, against the layers in the fixed mask.
		if (Physics.SphereCast(RotatePoint.position, CameraSize, CameraTransform.position - RotatePoint.position, out hit, _cameraDistance, 18433))
        {
			// Scales the offset to the hit distance (at least MinDistance) minus half CameraSize:
			// with distance 10, a hit at 4 and size 0.2 the camera sits at 3.9/10 = 0.39 of its
			// base offset; with no hit it sits at 1 − 0.1/10 = 0.99.
			CameraTransform.localPosition = _cameraBasePosition * ((Mathf.Max(hit.distance, MinDistance) - CameraSize / 2) / _cameraDistance);
        }
        else
        {
			CameraTransform.localPosition = _cameraBasePosition * (1 - CameraSize / 2 / _cameraDistance);
        }
    }


	public void OnPointerDown(PointerEventData eventData)
	{
		_isUse = true;
	}
	public void OnPointerUp(PointerEventData eventData)
	{
		_isUse = false;
	}

    public static void MovePositionStatic(CameraPositionType positionType)
    {
        if (_instance == null) return;
        _instance.MovePosition(positionType);
    }
    public void MovePosition(CameraPositionType positionType)
	{
		// Kills any running preset tween so two presets never drive the same transforms; this
		// happens even if no preset matches below.
		if (_movePositionSequence != null)
		{
			_movePositionSequence.Kill();
		}

		// Only the first preset of the requested type is used; with no match the current preset
		// stays selected.
		for (int i = 0; i < CameraPositions.Length; i++)
		{
			if (CameraPositions[i].Type == positionType)
			{
				_movePositionSequence = DOTween.Sequence();
				// Tweens the stored base offset instead of the camera itself so CollisionCheck
				// keeps scaling it during the move; the three joined tweens run in parallel over
				// the same second.
				_movePositionSequence.Append(DOTween.To(()=> _cameraBasePosition, x=> _cameraBasePosition = x, CameraPositions[i].CameraPosition, 1));
				_movePositionSequence.Join(CameraTransform.DOLocalRotate(CameraPositions[i].CameraRotation, 1));
				_movePositionSequence.Join(RotatePoint.DOLocalMove(CameraPositions[i].PointPosition, 1));
				_movePositionSequence.Join(RotatePoint.DOLocalRotate(CameraPositions[i].PointRotation, 1));
				
				_movePositionSequence.Play();
			    // The new preset's rotation lock applies at once, before the tween finishes.
			    _currentCameraPositionParams = CameraPositions[i];
				break;
			}
		}
	}

	void OnDestroy()
    {
        _instance = null;
    }

	public enum CameraPositionType
	{
		Center, 
		TopLeft, 
		TopRight, 
		MainGun, 
		Tower,
		Track,
		Armor,
		Engine,
		Top,
		Right
	}

	[Serializable]
	public class CameraPositionParams
	{
	    public CameraPositionType Type;
		public Vector3 CameraPosition;
		public Vector3 CameraRotation;
		public Vector3 PointPosition;
		public Vector3 PointRotation;
		public bool LockRotation;
	}
}

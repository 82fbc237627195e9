/*
 * Animates one tank track. TrackMove scrolls the track texture and spins the wheel meshes by one
 * shared angle, while FixedUpdate moves each wheel point to its WheelCollider pose and stops it
 * from going too low. Init must run first: its one-time part clones the material and records start
 * angles, and every call resets the offset and angles.
 */
using UnityEngine;

public class TankTrack : MonoBehaviour {
	public WheelCollider[] WheelsCollider;
	public Transform[] WheelsPoint;
	public Transform[] WheelsMesh;
	public SkinnedMeshRenderer GsncRenderer;
	public Transform[] AdditionalWheelsRotate;

	public bool InversRotate;
	public bool InversAdditionWheelsRotate;

	Material _gsncMaterial;
	Vector2 _trackOffset;
	Vector3[] _wheelPointOffset;
	Vector3[] _wheelStartAngle;

	bool _initialized;

	Vector3 _wheelAngle;
	Vector3 _additonWheelAngle;

	float _wheelAngleKoef;

	float _wheelMinY;

	float _wheelPositionDelta;

	public void Init()
	{
		if (!_initialized)
		{
			// Cloning the shared material lets this track scroll its texture without also moving
			// other renderers that use the same asset.
			_gsncMaterial = new Material(GsncRenderer.sharedMaterial);
			GsncRenderer.sharedMaterial = _gsncMaterial;
			_trackOffset = _gsncMaterial.mainTextureOffset;			

			_wheelPointOffset = new Vector3[WheelsPoint.Length];
			for (int i = 0; i < WheelsPoint.Length; i++)
			{
                _wheelPointOffset[i].z = 0;
                _wheelPointOffset[i].x = 0;
            }

			_wheelStartAngle = new Vector3[WheelsMesh.Length];
			for (int i = 0; i < WheelsMesh.Length; i++)
			{
				_wheelStartAngle[i] = WheelsMesh[i].localEulerAngles;
				// A random starting x angle for each wheel, added to the shared angle in
				// TrackMove, keeps the wheels out of step.
				_wheelStartAngle[i].x = Random.Range(0f, 360f);
			}

			// Degrees of wheel spin per unit of texture offset; a radius of 0.5 gives about -62.8.
			_wheelAngleKoef = -WheelsCollider[0].radius * 40f * UnityEngine.Mathf.PI;

			_initialized = true;
            // This is the lowest local y for every wheel point: the first point's starting y minus
            // 0.35 divided by the parent's y scale, so a scale of 2 lowers it by 0.175.
            _wheelMinY = WheelsPoint[0].localPosition.y - 0.35f / WheelsPoint[0].parent.localScale.y;
		}

		_trackOffset = Vector2.zero;
		_wheelAngle = Vector3.zero;
		if (AdditionalWheelsRotate.Length > 0)
		{
			_additonWheelAngle = AdditionalWheelsRotate[0].localEulerAngles;
		}

        _wheelPositionDelta = WheelsCollider[0].radius;

        // Applies the reset offset and angles at once.
        TrackMove(0);		
	}

	void FixedUpdate()
	{
		if (!_initialized)
		{
			return;
		}

		for (int i = 0; i < WheelsPoint.Length; i++)
		{
			Vector3 position;
			Quaternion rotation;
			// Indexes WheelsCollider by the WheelsPoint index, so that array needs at least as
			// many entries.
			WheelsCollider[i].GetWorldPose(out position, out rotation);
            // Subtracting the radius moves the point from the wheel centre down to the wheel's
            // bottom.
            position.y -= _wheelPositionDelta;
			WheelsPoint[i].position = position;

            position = WheelsPoint[i].localPosition;
            if (position.y < _wheelMinY)
            {
                position.y = _wheelMinY;
            }
            WheelsPoint[i].localPosition = position;
        }
	}

	public void TrackMove(float value)
	{
		_trackOffset.y += value;
		_gsncMaterial.mainTextureOffset = _trackOffset;

		_wheelAngle.x += value * _wheelAngleKoef * (InversRotate ? -1 : 1);
		// The additional wheels take the same spin, flipped again when InversAdditionWheelsRotate
		// is set.
		_additonWheelAngle.x += value * _wheelAngleKoef * (InversRotate ? -1 : 1) * (InversAdditionWheelsRotate ? -1 : 1);

		for (int i = 0; i < WheelsMesh.Length; i++)
		{
			WheelsMesh[i].localEulerAngles = _wheelAngle + _wheelStartAngle[i];
		}

		for (int i = 0; i < AdditionalWheelsRotate.Length; i++)
		{
			AdditionalWheelsRotate[i].localEulerAngles = _additonWheelAngle;
		}
	}    
}

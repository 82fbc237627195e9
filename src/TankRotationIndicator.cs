/*
 * Each frame after Init, sets the body icon to the negated local Euler angles of the tracked
 * turret.
 */
using UnityEngine;

public class TankRotationIndicator : ElementAnimator
{
	public Transform TankBody;
	public Transform TankHead;
	Transform _targetHead;
	bool _initialized;

	public void Init(Transform tankHead)
	{
		_targetHead = tankHead;
		_initialized = true;
		base.Init(false);
		InstantHide();
	}

	void Update()
	{
		if (!_initialized)
			return;

		Vector3 euler = _targetHead.localEulerAngles;
		TankBody.localEulerAngles = -euler;
	}
}

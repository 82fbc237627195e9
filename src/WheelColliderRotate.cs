/*
 * Each physics step moves and rotates this transform to the wheel collider's world pose, then adds
 * the local yaw of the collider's transform to the resulting local Euler angles.
 */
using UnityEngine;

public class WheelColliderRotate : MonoBehaviour
{
    public WheelCollider WheelCollider;
    Vector3 _position;
    Quaternion _quaternion;

    private void FixedUpdate()
    {
        WheelCollider.GetWorldPose(out _position, out _quaternion);

        transform.position = _position;
        transform.rotation = _quaternion;

        Vector3 newAngle = transform.localEulerAngles;

        newAngle.y += WheelCollider.transform.localEulerAngles.y;

        transform.localEulerAngles = newAngle;
    }
}

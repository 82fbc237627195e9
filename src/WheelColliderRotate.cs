using UnityEngine;

public class WheelColliderRotate : MonoBehaviour
{
    public WheelCollider WheelCollider;
    Vector3 _position;
    Quaternion _quaternion;

    private void FixedUpdate()
    {
        WheelCollider.GetWorldPose(out _position, out _quaternion);

        this.transform.position = _position;
        this.transform.rotation = _quaternion;

        Vector3 newAngle = this.transform.localEulerAngles;

        newAngle.y += WheelCollider.transform.localEulerAngles.y;

        this.transform.localEulerAngles = newAngle;
    }
}

using UnityEngine;

public class MachineCameraPoint : MonoBehaviour 
{
    public enum CameraType
    {
        Tank,
        Plane
    }
    public CameraType Type;
    public Transform CameraPosition;
}

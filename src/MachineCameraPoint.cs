/*
 * Pairs a camera anchor transform with the camera mode it serves.
 */
using UnityEngine;

public class MachineCameraPoint : MonoBehaviour 
{
    public enum CameraType
    {
        Tank,
        Plane,
        WorldAim
    }
    public CameraType Type;
    public Transform CameraPosition;
}

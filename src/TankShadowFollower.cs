/*
 * Rotates this object every frame to face its parent's horizontal heading with world up, so the
 * parent's pitch and roll never tilt it.
 */
using UnityEngine;

public class TankShadowFollower : MonoBehaviour
{
    private Transform myTransform;
    private Transform targetTransform;

    private Vector3 upVector;

    // Use this for initialization
    void Start()
    {
        myTransform = transform;
        // The parent is read once, in Start.
        targetTransform = myTransform.parent;

        upVector = Vector3.up;
    }

    // Update is called once per frame
    void Update()
    {
        Vector3 forwardVector = targetTransform.forward;
        forwardVector.y = 0;
        myTransform.rotation = Quaternion.LookRotation(forwardVector, upVector);
    }
}

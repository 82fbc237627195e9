/*
 * Tips a tree over once, when a body with a rigidbody enters its trigger, and shows falling
 * leaves. Init records the standing rotation and clears the fallen flag, so it must run before the
 * tree can fall again.
 */
using UnityEngine;

/// <summary>A tree that a tank knocks over by driving into it.</summary>
public class CollisionTree : MonoBehaviour
{
    private Quaternion standing;
    public bool isFallen { get; private set; }

    public void Init()
    {
        standing = transform.localRotation;
        isFallen = false;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (isFallen || other.attachedRigidbody == null) return;
        isFallen = true;
        Vector3 away = transform.position - other.transform.position;
        // The tree's up axis is turned toward the direction away from the body plus 0.1 up, so the
        // tree lies nearly flat, pointing away from the tank.
        transform.rotation = Quaternion.FromToRotation(Vector3.up, (away.normalized + Vector3.up * 0.1f).normalized) * transform.rotation;
        ExplosionController.Show(ExplosionController.ExplosionType.TreeLeaf, transform.position);
    }
}

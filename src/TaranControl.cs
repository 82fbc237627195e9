/*
 * Turns a ramming body into a damage source for the nearest MapActiveObject above it, which Awake
 * welds it to with a FixedJoint. Without such an owner the body is made kinematic and collisions
 * are ignored.
 */
using UnityEngine;

public class TaranControl : MonoBehaviour
{
    MapActiveObject _parent;
    Rigidbody _rigidbody;

    private void Awake()
    {
        var tr = transform;

        while (tr.parent != null && _parent == null)
        {
            tr = tr.parent;
            _parent = tr.GetComponent<MapActiveObject>();
        }
        _rigidbody = GetComponent<Rigidbody>();

        if (_parent != null)
        {
            GetComponent<FixedJoint>().connectedBody = _parent.GetComponent<Rigidbody>();
        }
        else
        {
            _rigidbody.isKinematic = true;
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (_parent == null)
        {
            return;
        }

        if (WorldController.IsGroundCollider(collision.collider))
        {
            return;
        }

        var hitObject = collision.gameObject.GetComponent< DestroybleObject >();
        if (hitObject != null)
        {
            // Damage scales with impulse: a magnitude of 6000 gives 6000 / 3000 * 2.5 = 5.
            var damage = (collision.impulse.magnitude / 3000.0f) * 2.5f;

            if (hitObject.faction != DestroybleObject.Faction.Friend && hitObject.rigidbody == null)
            {
                var destroyed = hitObject.isActive;
                hitObject.Hit(damage, collision.contacts[0].point, collision.impulse * -1, _parent, Weapon.WeaponType.Ram);
                // True only if the target was active before the hit and inactive after it; only
                // then is the ram pushed back with 80 percent of the reversed impulse.
                destroyed &= !hitObject.isActive;

                if(destroyed)
                    _rigidbody.AddForce(collision.impulse * -0.8f, ForceMode.Impulse);
            }
        }
    }
}

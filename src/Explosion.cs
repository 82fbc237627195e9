/*
 * A pooled visual effect that is placed, optionally applies area damage and force, plays its
 * sounds, switches itself on and then off again after HideDelay seconds. The Transform overload
 * can also keep the effect on a moving target on each physics step.
 */
using UnityEngine;

public class Explosion : MonoBehaviour {

    public SoundName[] SoundName;

    public float HideDelay = 2;

    private Transform _followTarget;

    public virtual void Show(Vector3 position, float damage, DestroybleObject.Faction faction, float explosionRange = 0, float explosionForce = 0, 
        DestroybleObject sender = null, Weapon.WeaponType weaponType = Weapon.WeaponType.None)
    {
        transform.position = position;
		_followTarget = null;

        // Area damage happens only when a positive force is given, so a zero-force call is visual
        // and audio only, even if damage is set.
        if (explosionForce > 0)
        {
            ExplosionController.MakeExplosion(position, explosionRange, explosionForce, damage, faction, sender, weaponType);
        }

        Dordevel.SoundManager.Play(SoundName, position, false);

        gameObject.SetActive(true);
        Invoke("Hide", HideDelay);
    }

    public virtual void Show(Transform target, float damage, DestroybleObject.Faction faction, float explosionRange = 0, float explosionForce = 0, bool follow = false, 
        DestroybleObject sender = null, Weapon.WeaponType weaponType = Weapon.WeaponType.None)
    {
        Show(target.position, damage, faction, explosionRange, explosionForce, sender, weaponType);
        if (follow)
        {
            // FixedUpdate copies this target's position on each physics step until the next Show
            // clears it.
            _followTarget = target;
        }
    }
	
	public virtual void Hide () 
	{
        if (gameObject != null)
        {
            gameObject.SetActive(false);
        }
	}

    void FixedUpdate()
    {
        if (_followTarget != null)
        {
            transform.position = _followTarget.position;
        }
    }
}

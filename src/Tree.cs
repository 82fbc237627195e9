/*
 * A tree that, on death, shows a tree explosion and then tips 85 degrees about its local X axis
 * from its standing rotation before the base death runs.
 */
using UnityEngine;

/// <summary>A tree that falls at the first hit.</summary>
public class Tree : DestroybleObject
{
    private Quaternion standing;

    public override void Init()
    {
        base.Init();
        standing = transform.localRotation;
        transform.localRotation = standing;
    }

    protected override void Die(DestroybleObject sender = null, Weapon.WeaponType weaponType = Weapon.WeaponType.None, bool sniperShot = false)
    {
        ExplosionController.Show(ExplosionController.ExplosionType.Tree, transform.position, 0, faction, 0, 0, sender, weaponType);
        // The fallen rotation is relative to the rotation stored in Init, so Init must run first.
        transform.localRotation = standing * Quaternion.Euler(85, 0, 0);
        base.Die(sender, weaponType, sniperShot);
    }
}

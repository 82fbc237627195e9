using UnityEngine;

/// <summary>A vehicle on the map: it explodes when destroyed.</summary>
public class Vehicle : MapActiveObject
{
    protected override void Die(DestroybleObject sender = null, Weapon.WeaponType weaponType = Weapon.WeaponType.None, bool sniperShot = false)
    {
        ExplosionController.Show(DestroyExplosion, center, 0, faction, 0, 0, sender, weaponType);
        base.Die(sender, weaponType, sniperShot);
    }
}

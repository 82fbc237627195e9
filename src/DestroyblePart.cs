using UnityEngine;

/// <summary>A piece of another object: its hits go to that object.</summary>
public class DestroyblePart : DestroybleObject
{
    public DestroybleObject TargetObject;

    public override void Hit(float damage, Vector3 point, Vector3 direction, DestroybleObject sender = null,
        Weapon.WeaponType weaponType = Weapon.WeaponType.None, bool sniperShot = false)
    {
        if (TargetObject != null) TargetObject.Hit(damage, point, direction, sender, weaponType, sniperShot);
    }
}

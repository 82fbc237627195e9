/*
 * When a building part dies, it shows its explosion at its center and dies as any map object does.
 * It then reports the death, with the same sender and weapon, to its building, which dies once no
 * part is still active.
 */
using UnityEngine;

/// <summary>A part of a building with its own health.</summary>
public class BuildingPart : MapActiveObject
{
    public bool ForseFaction;
    public MapActiveObject BaseBuilding;

    protected override void Die(DestroybleObject sender = null, Weapon.WeaponType weaponType = Weapon.WeaponType.None, bool sniperShot = false)
    {
        ExplosionController.Show(DestroyExplosion, center, 0, faction, 0, 0, sender, weaponType);
        base.Die(sender, weaponType, sniperShot);
        var building = BaseBuilding as Building;
        if (building != null) building.PartDestroyed(sender, weaponType);
    }
}

/*
 * Ties a building to its parts: Init gathers every BuildingPart below it, inactive ones included,
 * links each back to this building, gives it the building's faction unless the part forces its
 * own, and inits it. Each part's death then asks the building whether it should die too.
 */
using System.Linq;
using UnityEngine;

/// <summary>A building made of parts; it is destroyed with its last part.</summary>
public class Building : MapActiveObject
{
    private BuildingPart[] parts;

    public override void Init()
    {
        base.Init();
        parts = GetComponentsInChildren<BuildingPart>(true);
        foreach (var part in parts)
        {
            part.BaseBuilding = this;
            if (!part.ForseFaction) part.faction = faction;
            part.Init();
        }
    }

    public void PartDestroyed(DestroybleObject sender, Weapon.WeaponType weaponType)
    {
        // The building dies only while it is still active and once no part is active, so the last
        // part's death kills it once.
        if (isActive && parts.All(p => !p.isActive)) Die(sender, weaponType);
    }
}

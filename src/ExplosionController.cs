/*
 * Keeps one pool of explosion effects per ExplosionType and applies area damage and physics force
 * to world objects. Load fills each parent Transform with generated copies, wraps the Explosion
 * children of each in a ListIteratorBehaivor keyed by type, stores itself as the static instance
 * and hides everything. The static Show methods then hand out the next inactive effect of a type.
 * MakeExplosion stores the range in a static field and runs MakeExplosionSingle over trees,
 * building parts, vehicles, the duel list and the player machine.
 */
using UnityEngine;
using System.Collections.Generic;

public class ExplosionController : MonoBehaviour
{
    public enum ExplosionType
    {
        Bullet,
        BigBullet,
		Normal,
		Big,
		Tree,
        TreeLeaf,
        Railgun,
		None,
        GraviExplosion,
        AirstrikeSmoke, 
        RadarImpulse,
        Building,
        SmallBuilding,
        Vechicle
    }

	public Transform BulletExplParent;
	public Transform BigBulletExplParent;
	public Transform NormalExplParent;
	public Transform BigExplParent;
	public Transform TreeExplParent;
    public Transform TreeLeafExplParent;
    public Transform RailgunExplParent;
    public Transform GraviExplParent;
    public Transform AirstrikeSmokeParent;
    public Transform RadarImpulsesParent;
    public Transform BuildingExplParent;
    public Transform SmallBuildingExplParent;
    public Transform VechicleExplParent;

	/// <summary>
	/// Filled only by Load, with an entry for every type except None; Hide and Init iterate it and
	/// Show indexes it, so they rely on Load having run.
	/// </summary>
	private static Dictionary<ExplosionType, ListIteratorBehaivor<Explosion>> _items;
    private static ExplosionController instance;

    /// <summary>
    /// Range shared by the helpers below: MakeExplosion sets it and MakeExplosionSingle reads it,
    /// so calling the list or single helpers directly uses whatever range the last MakeExplosion
    /// left.
    /// </summary>
    private static float ExplosionRange;

    public void Load()
    {
		// Each count sets how many effects of that kind are generated under its parent before the
		// pools are built below.
		Utils.GenerateObjects(BulletExplParent, 25);
		Utils.GenerateObjects(BigBulletExplParent, 12);
		Utils.GenerateObjects(NormalExplParent, 10);
		Utils.GenerateObjects(BigExplParent, 12);
        Utils.GenerateObjects(RailgunExplParent, 7);
		Utils.GenerateObjects(TreeExplParent, 15);
        Utils.GenerateObjects(TreeLeafExplParent, 15);
        Utils.GenerateObjects(GraviExplParent, 20);
        Utils.GenerateObjects(AirstrikeSmokeParent, 5);
        Utils.GenerateObjects(RadarImpulsesParent, 15);
        Utils.GenerateObjects(BuildingExplParent, 15);
        Utils.GenerateObjects(SmallBuildingExplParent, 15);
		Utils.GenerateObjects(VechicleExplParent, 10);

        // Both Show overloads return silently while this is null, and OnDestroy clears it again.
        instance = this;

        _items = new Dictionary<ExplosionType, ListIteratorBehaivor<Explosion>> ();
		_items.Add(ExplosionType.Bullet, new ListIteratorBehaivor<Explosion>(Utils.GetListOf<Explosion>(BulletExplParent, false)));
		_items.Add(ExplosionType.BigBullet, new ListIteratorBehaivor<Explosion>(Utils.GetListOf<Explosion>(BigBulletExplParent, false)));
		_items.Add(ExplosionType.Normal, new ListIteratorBehaivor<Explosion>(Utils.GetListOf<Explosion>(NormalExplParent, false)));
		_items.Add(ExplosionType.Big, new ListIteratorBehaivor<Explosion>(Utils.GetListOf<Explosion>(BigExplParent, false)));
		_items.Add(ExplosionType.Tree, new ListIteratorBehaivor<Explosion>(Utils.GetListOf<Explosion>(TreeExplParent, false)));
        _items.Add(ExplosionType.TreeLeaf, new ListIteratorBehaivor<Explosion>(Utils.GetListOf<Explosion>(TreeLeafExplParent, false)));
        _items.Add(ExplosionType.Railgun, new ListIteratorBehaivor<Explosion>(Utils.GetListOf<Explosion>(RailgunExplParent, false)));
        _items.Add(ExplosionType.GraviExplosion, new ListIteratorBehaivor<Explosion>(Utils.GetListOf<Explosion>(GraviExplParent, false)));
        _items.Add(ExplosionType.AirstrikeSmoke, new ListIteratorBehaivor<Explosion>(Utils.GetListOf<Explosion>(AirstrikeSmokeParent, false)));
        _items.Add(ExplosionType.RadarImpulse, new ListIteratorBehaivor<Explosion>(Utils.GetListOf<Explosion>(RadarImpulsesParent, false)));
        _items.Add(ExplosionType.Building, new ListIteratorBehaivor<Explosion>(Utils.GetListOf<Explosion>(BuildingExplParent, false)));
        _items.Add(ExplosionType.SmallBuilding, new ListIteratorBehaivor<Explosion>(Utils.GetListOf<Explosion>(SmallBuildingExplParent, false)));
        _items.Add(ExplosionType.Vechicle, new ListIteratorBehaivor<Explosion>(Utils.GetListOf<Explosion>(VechicleExplParent, false)));

        // Switch every pooled effect off so that each pool starts with all its items inactive.
        Hide();	
    }

	
    public static void Hide()
    {
        foreach(var itemsList in _items.Values)
        {
            foreach(Explosion item in itemsList.list)
            {
                item.Hide();
            }
        }
    }

    /// <summary>
    /// Runs the same pass as the static Hide, but as an instance method.
    /// </summary>
    public void Init()
    {
        foreach (var itemsList in _items.Values)
        {
            foreach (Explosion item in itemsList.list)
            {
                item.Hide();
            }
        }
    }

    public static void Show (ExplosionType type, Vector3 position, float damage = 0, DestroybleObject.Faction faction = DestroybleObject.Faction.Friend,
        float explosionRange = 0, float explosionForce = 0, DestroybleObject sender = null, Weapon.WeaponType weaponType = Weapon.WeaponType.None)
    {
		// Skips silently when no controller is loaded or the type is None, so callers need no
		// checks of their own.
		if (instance == null || type == ExplosionType.None) 
			return;


        // The pool supplies its next inactive effect, and Explosion or a subclass override then
        // positions and shows it.
        _items[type].nextInactive.Show(position, damage, faction, explosionRange, explosionForce, sender, weaponType);
	}

	public static void Show (ExplosionType type, Transform target, float damage = 0, DestroybleObject.Faction faction = DestroybleObject.Faction.Friend,
        float explosionRange = 0, float explosionForce = 0, bool follow = false, DestroybleObject sender = null, Weapon.WeaponType weaponType = Weapon.WeaponType.None)
	{
		if (instance == null || type == ExplosionType.None)
			return;


        _items[type].nextInactive.Show(target, damage, faction, explosionRange, explosionForce, follow, sender, weaponType);
	}

    public static void MakeExplosion(Vector3 position, float explosionRange = 0, float explosionForce = 0, float damage = 0, 
        DestroybleObject.Faction faction = DestroybleObject.Faction.Friend, DestroybleObject sender = null, Weapon.WeaponType weaponType = Weapon.WeaponType.None)
    {
        // Returns before touching any list when the range is exactly zero; a negative range is
        // stored, but no target can fall inside it because a distance is never below zero.
        if (explosionRange == 0) return;
        else ExplosionRange = explosionRange;

        // Trees are measured from their transform position, while the MapActiveObject lists and
        // the player machine are measured from their center.
        MakeExplosionOnListDestroyble<Tree>(WorldController.TreeList, position, explosionForce, damage, faction, sender, weaponType);
        MakeExplosionOnListMapActive<BuildingPart>(WorldController.BuildingsPartsList, position, explosionForce, damage, faction, sender, weaponType);
        MakeExplosionOnListMapActive<Vehicle>(WorldController.VehiclesList, position, explosionForce, damage, faction, sender, weaponType);
        MakeExplosionOnListMapActive<MapActiveObject>(WorldController.TankDuelistMapActiveList, position, explosionForce, damage, faction, sender, weaponType);
        // The player machine is read without a null check, so it must exist whenever an explosion
        // with a non-zero range is made.
        MakeExplosionSingle<MapActiveObject>(WorldController.PlayerMachine, WorldController.PlayerMachine.center, position, explosionForce, damage, faction, sender, weaponType);
    }

    public static void MakeExplosionOnListMapActive<T>(List<T> destroybleObjects, Vector3 position, float force, float damage = 0,
        DestroybleObject.Faction faction = DestroybleObject.Faction.Friend, DestroybleObject sender = null, Weapon.WeaponType weaponType = Weapon.WeaponType.None) where T : MapActiveObject
    {
        for (int i = 0; i < destroybleObjects.Count; i++)
        {
            MakeExplosionSingle<T>(destroybleObjects[i], destroybleObjects[i].center, position, force, damage, faction, sender, weaponType);
        }
    }

    public static void MakeExplosionOnListDestroyble<T>(List<T> destroybleObjects, Vector3 position, float force,
        float damage = 0, DestroybleObject.Faction faction = DestroybleObject.Faction.Friend,
        DestroybleObject sender = null, Weapon.WeaponType weaponType = Weapon.WeaponType.None) where T : DestroybleObject
    {
        for (int i = 0; i < destroybleObjects.Count; i++)
        {
            MakeExplosionSingle<T>(destroybleObjects[i], destroybleObjects[i].transform.position, position, force, damage, faction, sender, weaponType);
        }
    }

    public static void MakeExplosionSingle<T>(T target, Vector3 targetPosition, Vector3 position, float force,
        float damage = 0, DestroybleObject.Faction faction = DestroybleObject.Faction.Friend,
        DestroybleObject sender = null, Weapon.WeaponType weaponType = Weapon.WeaponType.None) where T : DestroybleObject
    {
        // direct points from the blast to the target and is passed to Hit as the hit direction.
        Vector3 direct = targetPosition - position;
        float dist = direct.magnitude;
        if (dist < ExplosionRange)
        {
            // The physics push is applied to any in-range target that has a rigidbody, before the
            // faction check and regardless of its result.
            if (target.rigidbody != null)
            {
                target.rigidbody.AddExplosionForce(force, position, ExplosionRange);
            }
            if (damage > 0)
            {
                // Only Friend-on-Friend and Enemy-on-Enemy pairs are skipped, and the return ends
                // the work for this one target only; any other faction pairing takes damage.
                if ((target.faction == DestroybleObject.Faction.Friend && faction == DestroybleObject.Faction.Friend)
                    ||(target.faction == DestroybleObject.Faction.Enemy && faction == DestroybleObject.Faction.Enemy))
                    return;
                // Damage falls off linearly with distance: with range 10 and damage 100, a target
                // 4 units away takes 100 * (1 - 0.4) = 60.
                target.Hit(damage * (1 - dist / ExplosionRange), target.transform.position, direct, sender, weaponType, false);
            }
        }
    }



    void OnDestroy()
	{
		// Clearing the static instance turns later Show calls into no-ops once this controller is
		// gone.
		instance = null;
	}
}

/*
 * Pools bullets by type, so firing reuses objects instead of making new ones. Load fills each
 * child and files its bullets by their own Type field, and Init takes the battle's explosion
 * controller. The static Launch takes the next inactive bullet of a type, sets its sender, weapon
 * and sniper fields and launches it. Launch needs Load to have run on an instance first.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>The bullet pools: each child of the controller holds the bullets of one type, 16 of them (an airstrike's 4 x 4 shells).
/// Launch takes the next free bullet of the type.</summary>
public class BulletController : MonoBehaviour
{
    public enum BulletsType { Bullet, BigBullet, ShotgunBullet, Rocket, AutotargetRocket, Bomb, Laser, Railgun, MortarBullet, GravitationBullet, GaussBullet, AirstrikeBullet }

    private static BulletController instance;
    private Dictionary<BulletsType, ListIteratorBehaivor<BulletBase>> pools;

    public ExplosionController ExplosionController { get; private set; }

    public void Load()
    {
        instance = this;
        pools = new Dictionary<BulletsType, ListIteratorBehaivor<BulletBase>>();
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform pool = transform.GetChild(i);
            Utils.GenerateObjects(pool, 16);
            foreach (var bullet in pool.GetListOf<BulletBase>(true))
            {
                // Bullets are grouped by their own Type, not by child, so two children with the
                // same Type feed one pool.
                if (!pools.ContainsKey(bullet.Type)) pools[bullet.Type] = new ListIteratorBehaivor<BulletBase>();
                pools[bullet.Type].list.Add(bullet);
            }
        }
        // Every pooled bullet starts hidden, so none flies until it is launched.
        Hide();
    }

    public void Init(ExplosionController explosionController)
    {
        ExplosionController = explosionController;
        Hide();
    }

    public void Hide()
    {
        foreach (var pool in pools.Values)
            foreach (var bullet in pool.list) bullet.Hide();
    }

    public static BulletBase Launch(BulletsType type, Vector3 from, Vector3 to, float damage, DestroybleObject.Faction faction,
        float explosionRange, float explosionForce, float speed, DestroybleObject sender, Weapon.WeaponType weaponType, bool sniperShot = false)
    {
        // A call before Load, or a type with no pool, gives null instead of throwing, so callers
        // must check the result.
        if (instance == null || !instance.pools.ContainsKey(type)) return null;
        BulletBase bullet = instance.pools[type].nextInactive;
        bullet.Sender = sender;
        bullet.WeaponType = weaponType;
        bullet.SniperShot = sniperShot;
        // Target is cleared because the reused bullet may still hold the last shot's target.
        bullet.Target = null;
        bullet.Launch(from, to, damage, faction, explosionRange, explosionForce, speed);
        return bullet;
    }

    public static BulletBase Launch(BulletsType type, Vector3 from, MapActiveObject target, float damage, DestroybleObject.Faction faction,
        float explosionRange, float explosionForce, float speed, DestroybleObject sender, Weapon.WeaponType weaponType, bool sniperShot)
    {
        // The target's current center is the first end point; setting Target afterward makes the
        // bullet follow the target each frame while the target stays active.
        BulletBase bullet = Launch(type, from, target.center, damage, faction, explosionRange, explosionForce, speed, sender, weaponType, sniperShot);
        if (bullet != null) bullet.Target = target;
        return bullet;
    }
}

/*
 * An explosion variant that, after a delay, rains a grid of mortar shells down around the point
 * where it was shown. Show runs the base explosion, stores the damage, faction, range, force,
 * sender and weapon type, then schedules StartStrike, which reads those stored values, so each
 * strike depends on Show having run first.
 */
using UnityEngine;

public class AirstrikeMaker : Explosion 
{
    public float StrikeDelay = 3;
    public int MissileCount = 4;

    public float StartDistance = 10;
    public float TargetDistance = 5;

    private DestroybleObject.Faction _faction;
    private float _damage;
    private DestroybleObject _sender; 
    private Weapon.WeaponType _weaponType;
    private float _explosionRange;
    private float _explosionForce;

    public override void Show(Vector3 position, float damage, DestroybleObject.Faction faction, float explosionRange = 0, float explosionForce = 0, 
        DestroybleObject sender = null, Weapon.WeaponType weaponType = Weapon.WeaponType.None)
    {
        base.Show(position, damage, faction, explosionRange, explosionForce, sender, weaponType);
        _explosionRange = explosionRange;
        _explosionForce = explosionForce;
        _faction = faction;
        _damage = damage;
        _sender = sender;
        _weaponType = weaponType;

        Invoke("StartStrike", StrikeDelay);
    }

    void StartStrike()
    {
        Vector3 pos = transform.position;
        // Half the grid width in cells, used to centre the grid on the target; with MissileCount 4
        // it is 1.5, so columns sit at offsets 1.5, 0.5, -0.5 and -1.5.
        float halfLength = (MissileCount - 1) / 2.0f;
        Vector3 startPos;
        Vector3 firPos;
        pos.y += 600;
        // The grid is MissileCount by MissileCount, so the default 4 gives 16 shells; i %
        // MissileCount picks the column and i / MissileCount the row.
        int bombsCount = MissileCount * MissileCount;
        for (int i = 0; i < bombsCount; i++)
        {
            // Height steps from 0 to 3 by column and row parity; with a count of 4, i = 5 is
            // column 1, row 1, giving 1 + 2 = 3 steps of StartDistance * 2 above the raised point.
            startPos = pos + new Vector3((halfLength - (i % MissileCount) + Random.Range(-0.5f, 0.5f)) * StartDistance, ((i % 2) + ((i / MissileCount) % 2) * 2) * StartDistance * 2, 
                (halfLength - (i / MissileCount)) * StartDistance);
            firPos = transform.position + new Vector3((halfLength - (i % MissileCount)) * TargetDistance, ((i % 2) + ((i / MissileCount) % 2) * 2) * TargetDistance,
                (halfLength - (i / MissileCount)) * TargetDistance);

            startPos += new Vector3(Random.Range(-.5f, .5f), Random.Range(-.5f, .5f), Random.Range(-.5f, .5f)) * StartDistance;
            firPos += new Vector3(Random.Range(-.5f, .5f), Random.Range(-.5f, .5f), Random.Range(-.5f, .5f)) * TargetDistance;

            BulletController.Launch(BulletController.BulletsType.MortarBullet, startPos, firPos, _damage, 
                _faction, _explosionRange, _explosionForce, 200, _sender, _weaponType, false);
        }
    }
}

using UnityEngine;

/// <summary>
/// A bullet in flight: each frame it moves toward its end point (or its target) and raycasts the way it went.
/// What it hits takes the damage; a bullet with an explosion range blows up where it stops, and the blast hurts what is near.
/// </summary>
public class BulletBase : MonoBehaviour
{
    public const int HitMask = 18689;

    public BulletController.BulletsType Type;
    public ExplosionController.ExplosionType HitExplosion = ExplosionController.ExplosionType.Bullet;

    public DestroybleObject Sender;
    public Weapon.WeaponType WeaponType;
    public bool SniperShot;
    public MapActiveObject Target;

    private Vector3 end;
    private float damage, explosionRange, explosionForce, speed;
    private DestroybleObject.Faction faction;
    private bool hitCounted;

    public bool isActive { get; private set; }

    public void Launch(Vector3 from, Vector3 to, float damage, DestroybleObject.Faction faction, float explosionRange, float explosionForce, float speed)
    {
        transform.position = from;
        end = to;
        this.damage = damage;
        this.faction = faction;
        this.explosionRange = explosionRange;
        this.explosionForce = explosionForce;
        this.speed = speed;
        if (to != from) transform.rotation = Quaternion.LookRotation(to - from);
        isActive = true;
        hitCounted = false;
        gameObject.SetActive(true);
        if (Sender != null && Sender == WorldController.PlayerMachine) GameController.GameStatsCounter.Add(GameStatsCounter.StatType.ShootCount, 1);
    }

    public void Hide()
    {
        isActive = false;
        gameObject.SetActive(false);
    }

    private void Update()
    {
        if (!isActive) return;
        if (Target != null && Target.isActive) end = Target.center;
        Vector3 position = transform.position;
        Vector3 way = end - position;
        float step = speed * Time.deltaTime;
        bool arrives = way.magnitude <= step;
        Vector3 next = arrives ? end : position + way.normalized * step;

        RaycastHit hit;
        if (FirstHit(position, next - position, (next - position).magnitude, out hit))
        {
            // The only trigger that stops a bullet is a force field.
            if (hit.collider.isTrigger) Hide();
            else Stop(hit.point, hit.collider, way.normalized);
            return;
        }
        transform.position = next;
        if (arrives) Stop(end, null, way.normalized);
    }

    private bool FirstHit(Vector3 from, Vector3 direction, float distance, out RaycastHit hit)
    {
        hit = default(RaycastHit);
        if (distance <= 0) return false;
        foreach (var h in Physics.RaycastAll(from, direction, distance, HitMask))
        {
            var field = h.collider.GetComponent<ForceField>();
            if (h.collider.isTrigger && (field == null || !field.Stops(this))) continue;
            var owner = h.collider.GetComponentInParent<MapActiveObject>();
            if (owner != null && owner == Sender) continue;
            hit = h;
            return true;
        }
        return false;
    }

    private void Stop(Vector3 point, Collider collider, Vector3 direction)
    {
        var target = collider != null ? collider.GetComponentInParent<DestroybleObject>() : null;
        if (target != null && target.isActive && target.IsHurtBy(faction))
        {
            // The player's hits and sniper damage count for the battle's accuracy; a laser's beam counts once a shot.
            if (!hitCounted && Sender != null && Sender == WorldController.PlayerMachine)
            {
                hitCounted = true;
                GameController.GameStatsCounter.Add(GameStatsCounter.StatType.HitCount, 1);
                if (SniperShot) GameController.GameStatsCounter.Add(GameStatsCounter.StatType.SniperDamage, damage);
            }
            if (explosionRange <= 0) target.Hit(damage, point, direction, Sender, WeaponType, SniperShot);
        }
        if (collider != null || explosionRange > 0)
            ExplosionController.Show(HitExplosion, point, explosionRange > 0 ? damage : 0, faction, explosionRange, explosionForce, Sender, WeaponType);
        if (WeaponType != Weapon.WeaponType.Laser || collider == null) Hide();
        else
        {
            // A laser's beam stays on what it hit, without hitting it again, until the next shot aims it.
            transform.position = point;
            speed = 0;
        }
    }
}

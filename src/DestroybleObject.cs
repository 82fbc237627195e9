using UnityEngine;

/// <summary>Something in the world that can be destroyed. A plain destroyable object goes at the first hit; MapActiveObject adds health.</summary>
public class DestroybleObject : MonoBehaviour
{
    public enum Faction { None, Friend, Enemy, First, Second }

    public enum ObjectType { CurrentPlayer, Vechicle, Building, Tree }

    public Faction faction;
    [SerializeField]
    private ObjectType type;
    public Price[] Reward;
    public ExplosionController.ExplosionType DestroyExplosion = ExplosionController.ExplosionType.None;

    private Rigidbody _rigidbody;

    public ObjectType Type
    {
        get { return type; }
        set { type = value; }
    }

    public bool isActive { get; protected set; }

    public Rigidbody rigidbody
    {
        get
        {
            if (_rigidbody == null) _rigidbody = GetComponent<Rigidbody>();
            return _rigidbody;
        }
    }

    public virtual void Init()
    {
        isActive = true;
    }

    public virtual void Hit(float damage, Vector3 point, Vector3 direction, DestroybleObject sender = null,
        Weapon.WeaponType weaponType = Weapon.WeaponType.None, bool sniperShot = false)
    {
        if (!isActive) return;
        Die(sender, weaponType, sniperShot);
    }

    protected virtual void Die(DestroybleObject sender = null, Weapon.WeaponType weaponType = Weapon.WeaponType.None, bool sniperShot = false)
    {
        isActive = false;
        GameController.ObjectDestroyed(this, sender, weaponType, sniperShot);
    }

    /// <summary>Whether a blow from a sender of the given faction hurts this object: Friend and Enemy do not hurt their own side.</summary>
    public bool IsHurtBy(Faction senderFaction)
    {
        return !((faction == Faction.Friend && senderFaction == Faction.Friend) || (faction == Faction.Enemy && senderFaction == Faction.Enemy));
    }
}

using System.Linq;
using UnityEngine;

/// <summary>A world object with health: tanks, vehicles and buildings. It dies when its health reaches zero.</summary>
public class MapActiveObject : DestroybleObject
{
    [SerializeField]
    private float maxHealth = 100;
    [SerializeField]
    private Vector3 centerOffset = new Vector3(0, 1, 0);

    protected float _health;
    private float powerOffUntil;

    public string Name { get; set; }
    public string ClanName { get; set; }
    public PlayerParams PlayerParams { get; set; }
    public bool isTarget { get; set; }

    public Faction MyFaction
    {
        get { return faction; }
        set { faction = value; }
    }

    public float MaxHealth
    {
        get { return maxHealth; }
        set { maxHealth = value; }
    }

    /// <summary>Health as a share of MaxHealth, 0 to 1.</summary>
    public float health
    {
        get { return maxHealth > 0 ? _health / maxHealth : 0; }
    }

    public Vector3 center
    {
        get { return transform.TransformPoint(centerOffset); }
    }

    public Vector3 position
    {
        get { return transform.position; }
    }

    /// <summary>True while an EMS blast keeps the object powered off.</summary>
    public bool isPowerOff
    {
        get { return Time.time < powerOffUntil; }
    }

    public override void Init()
    {
        base.Init();
        gameObject.SetActive(true);
        _health = maxHealth;
        powerOffUntil = 0;
    }

    public bool HasCollider(Collider collider)
    {
        return collider != null && GetComponentsInChildren<Collider>(true).Contains(collider);
    }

    public void Hide()
    {
        isActive = false;
        gameObject.SetActive(false);
    }

    public void SetPowerOff(float duration)
    {
        powerOffUntil = Time.time + duration;
    }

    public override void Hit(float damage, Vector3 point, Vector3 direction, DestroybleObject sender = null,
        Weapon.WeaponType weaponType = Weapon.WeaponType.None, bool sniperShot = false)
    {
        if (!isActive) return;
        // The health taken from another object counts as the sender's damage, and so as its score, on the scoreboard.
        var attacker = sender as MapActiveObject;
        if (attacker != null && attacker != this) DeathmatchStatistics.AddValue(attacker, DeathmatchStatistics.StatParamType.Damage, Mathf.Min(damage, _health));
        _health -= damage;
        if (_health <= 0)
        {
            _health = 0;
            Die(sender, weaponType, sniperShot);
        }
    }

    public virtual bool IsVisible()
    {
        return true;
    }

    protected virtual void OnTriggerEnter(Collider collider)
    {
    }

    protected virtual void OnTriggerExit(Collider collider)
    {
    }
}

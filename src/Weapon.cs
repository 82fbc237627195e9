/*
 * Holds one weapon's tunable settings as public fields with no behaviour, plus the two enums that
 * classify it.
 */
using UnityEngine;

/// <summary>
/// Serializable lets Unity save these fields inside a component or asset and edit them in the
/// Inspector.
/// </summary>
[System.Serializable]
public class Weapon
{
    public string Name;
    public string Description;

    public float BaseDamage;
    public float ExplosionRange;
    public float ExplosionForce;
    public float BaseSpeed;
    public bool EndlessAmmo;

    public Sprite CursorIcon;

    public BulletController.BulletsType BulletsType;

    public WeaponType Type;
    public float ReloadSpeed;
    public WeaponPlace Place;

    public Sprite ButtonIcon;
    public GameObject ShootEffect;
    public bool ShowButtonDelay;
    public SoundName[] ShootSounds;
    public bool Autotarget;
    public enum WeaponPlace
    {
        Machinegun,
        SpecialGun,
        Action
    }
    /// <summary>
    /// Unity saves enum fields as integers, so reordering or inserting members shifts stored Type
    /// values.
    /// </summary>
    public enum WeaponType
    {
        Machingun,
        Maingun,
        ExplosiveMachingun,
        Shotgun,
        Rocket,
        AutotargetRocket,
        Bomb,
        EMS,
        AirStrike,
        Binoculars,
        Railgun,
        Mortar,
        Laser,
        GravitationGun,
        ForceField,
        RadarImpulse,
        None, 
        Ram, Gauss
    }
}

using UnityEngine;

/// <summary>A shield around its owner for a time: it follows the owner and grows to its scale.</summary>
public class ForceField : MonoBehaviour
{
    private Transform owner;
    private float hideTime;

    public void Show(Transform owner, float duration, Vector3 scale)
    {
        this.owner = owner;
        hideTime = Time.time + duration;
        transform.position = owner.position;
        transform.localScale = scale;
        gameObject.SetActive(true);
    }

    private void Update()
    {
        if (owner != null) transform.position = owner.position;
        if (Time.time >= hideTime) gameObject.SetActive(false);
    }

    /// <summary>True when the field stops the bullet: a bullet of anyone but its owner.</summary>
    public bool Stops(BulletBase bullet)
    {
        return bullet.Sender != null && owner != null && bullet.Sender.transform != owner;
    }
}

/*
 * Runs one pooled pickup's life. Show places it, restarts its lifetime and adds it to the
 * controller's active list. Update keeps it from sinking below height 1 and hides it once its
 * lifetime runs out, and Hide takes it off the list.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>A pickup: a tank that drives over it collects its value.</summary>
public class CollectableItem : MonoBehaviour
{
    public enum CollectableType { Money, Health, Diamond, Fuel }

    public CollectableType Type;
    public float Value;
    public float LifeTime = 30;

    private float hideTime;

    public void Show(Vector3 position, float value, Vector3 velocity)
    {
        transform.position = position;
        Value = value;
        hideTime = Time.time + LifeTime;
        gameObject.SetActive(true);
        var body = GetComponent<Rigidbody>();
        if (body != null) body.velocity = velocity;
        // The check keeps a pickup that is shown twice from being listed twice.
        if (!CollectableItemsController.ActiveItems.Contains(this)) CollectableItemsController.ActiveItems.Add(this);
    }

    public void Hide()
    {
        CollectableItemsController.ActiveItems.Remove(this);
        gameObject.SetActive(false);
    }

    private void Update()
    {
        var body = GetComponent<Rigidbody>();
        // A falling body is stopped and set at height 1, so a pickup thrown downward lands there
        // and stays.
        if (body != null && transform.position.y <= 1 && body.velocity.y < 0)
        {
            body.velocity = Vector3.zero;
            transform.position = new Vector3(transform.position.x, 1, transform.position.z);
        }
        if (Time.time > hideTime) Hide();
    }
}

/*
 * Pools pickups by type and tracks the shown ones in the static ActiveItems list, which each
 * pickup updates itself. Load fills the pools and hides everything. Init hides everything again
 * and shows the pickups the level places. The static Show takes the next inactive pickup of a
 * type, and it does nothing until Load has run.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>The pickup pools: each child of the controller holds the pickups of one type.</summary>
public class CollectableItemsController : MonoBehaviour
{
    private static CollectableItemsController instance;
    private Dictionary<CollectableItem.CollectableType, ListIteratorBehaivor<CollectableItem>> pools;

    public static List<CollectableItem> ActiveItems = new List<CollectableItem>();

    public void Load()
    {
        instance = this;
        pools = new Dictionary<CollectableItem.CollectableType, ListIteratorBehaivor<CollectableItem>>();
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform pool = transform.GetChild(i);
            Utils.GenerateObjects(pool, 10);
            foreach (var item in pool.GetListOf<CollectableItem>(true))
            {
                if (!pools.ContainsKey(item.Type)) pools[item.Type] = new ListIteratorBehaivor<CollectableItem>();
                pools[item.Type].list.Add(item);
            }
        }
        Hide();
    }

    /// <summary>Takes the pickups that the level places under the given parent.</summary>
    public void Init(Transform levelItems)
    {
        Hide();
        if (levelItems == null) return;
        // Only active pickups under the parent are taken, and each is shown where it stands, with
        // its own value and no velocity.
        foreach (var item in levelItems.GetComponentsInChildren<CollectableItem>(false))
            item.Show(item.transform.position, item.Value, Vector3.zero);
    }

    public void Hide()
    {
        // A copy is walked because each Hide removes its pickup from ActiveItems.
        foreach (var item in ActiveItems.ToArray()) item.Hide();
        foreach (var pool in pools.Values)
            foreach (var item in pool.list) item.Hide();
        ActiveItems.Clear();
    }

    public static void Show(CollectableItem.CollectableType type, Vector3 position, float value)
    {
        Show(type, position, value, false, Vector3.zero);
    }

    public static void Show(CollectableItem.CollectableType type, Vector3 position, float value, bool withVelocity, Vector3 velocity)
    {
        if (instance == null || !instance.pools.ContainsKey(type)) return;
        // Without withVelocity, the pickup gets a downward speed of 5 and drops until its Update
        // stops it at height 1.
        instance.pools[type].nextInactive.Show(position, value, withVelocity ? velocity : Vector3.down * 5);
    }
}

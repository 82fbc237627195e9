using System.Collections.Generic;
using UnityEngine;

public static class Utils
{
    /// <summary>The T of each child of the parent (only the active children unless includeInactive).</summary>
    public static List<T> GetListOf<T>(this Transform parent, bool includeInactive)
    {
        var result = new List<T>();
        for (int i = 0; i < parent.childCount; i++)
        {
            Transform child = parent.GetChild(i);
            if (!includeInactive && !child.gameObject.activeSelf) continue;
            T item = child.GetComponent<T>();
            if (item != null) result.Add(item);
        }
        return result;
    }

    /// <summary>Copies the parent's first child until the parent holds count children.</summary>
    public static void GenerateObjects(Transform parent, int count)
    {
        if (parent.childCount == 0) return;
        GameObject template = parent.GetChild(0).gameObject;
        while (parent.childCount < count)
        {
            GameObject copy = Object.Instantiate(template, parent);
            copy.name = template.name;
        }
    }

    /// <summary>Each angle brought into (-180, 180].</summary>
    public static Vector3 NormolizedAngle(this Vector3 euler)
    {
        return new Vector3(Mathf.DeltaAngle(0, euler.x), Mathf.DeltaAngle(0, euler.y), Mathf.DeltaAngle(0, euler.z));
    }

    /// <summary>A raycast that passes through triggers.</summary>
    public static bool TCPRaycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance, int layerMask)
    {
        return Physics.Raycast(origin, direction, out hit, distance, layerMask, QueryTriggerInteraction.Ignore);
    }

    /// <summary>The tank's base strength plus 5 for each technology level it has.</summary>
    public static float CalcTankStrenght(int tankId, int[] technologies)
    {
        float strenght = TankParamsList.GetTank(tankId).Strenght;
        if (technologies != null)
            for (int i = 0; i < technologies.Length; i++) strenght += technologies[i] * 5;
        return strenght;
    }
}

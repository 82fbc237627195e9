/*
 * Holds world-space points and a look target, draws each point in the editor as a cyan sphere
 * inside a 20-unit wire sphere, and offers a context-menu command that snaps the points to the
 * ground.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnemyRespPoint : MonoBehaviour
{
    public List<Vector3> Points;
    public Transform LookPoint;

    void OnDrawGizmos()
    {
        if (Points == null)
            return;

        for (int i = 0; i < Points.Count; i++)
        {
            Gizmos.color = new Color(0f, 1f, 1f, 0.3f);
            Gizmos.DrawSphere(Points[i], 2);

            Gizmos.DrawWireSphere(Points[i], 20);
        }
    }

    [ContextMenu("Put WayPoints To Ground")]
    public void GroundWayPoints()
    {
        for (int i = 0; i < Points.Count; i++)
        {
            Vector3 newVec = Points[i];
            newVec.y += 500f;
            RaycastHit hitInfo;
            // Casts from 500 units above the point for up to 2000 units; a point with no hit below
            // it keeps its old position.
            if (Physics.Raycast(newVec, Vector3.down, out hitInfo, 2000, 1))
            {
                Points[i] = hitInfo.point;
            }
        }
    }

    [ContextMenu("Save WayPoints")]
    public void SaveWayPoints()
    {
    }
}

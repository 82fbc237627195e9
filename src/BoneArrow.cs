/*
 * Lays a chain of bone transforms over the ground as a bending arrow, from a start point toward a
 * direction. Show gives each bone a heading, places it one spacing ahead of the previous bone and
 * snaps it to the terrain with a downward raycast. If the terrain jumps or is missed, Show redraws
 * the arrow once with a shorter direction. At the end each bone is turned to face the next one.
 */
using System.Collections.Generic;
using UnityEngine;

public class BoneArrow : MonoBehaviour
{
    public List<Transform> Bones;
    /// <summary>
    /// Awake sizes this to Bones.Count and Show writes to it by index, so Bones must be filled
    /// before Awake.
    /// </summary>
    private List<Vector3> _bonesPosition;

    public float NormalBoneDistance = 1f;
    Vector3 _raycastOffset = new Vector3(0, 50, 0);

    private void Awake()
    {
        _bonesPosition = new List<Vector3>();
        for (int i = 0; i < Bones.Count; i++)
        {
            _bonesPosition.Add(Vector3.zero);
        }

        Hide();
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void Show(Vector3 startPosition, Vector3 startForward, Vector3 direction, bool rebuild = true)
    {
        RaycastHit hit;
        

        // Headings are spread over Bones.Count steps. For example, 4 bones with startForward
        // (0,0,1) and direction (1,0,1) give a step of (0.25,0,0), so bone 2 faces (0.5,0,1).
        var stepForward = (direction - startForward) / (Bones.Count);

        for (int i = 0; i < Bones.Count; i++)
        {
            Bones[i].forward = startForward + stepForward * i;
            if (i > 0)
            {
                // The spacing grows with the length of the direction: NormalBoneDistance 1 with
                // direction (1,0,1) puts bones about 1.41 apart.
                Bones[i].position = Bones[i - 1].position + Bones[i - 1].forward * NormalBoneDistance * direction.magnitude;
            }
            else
            {
                Bones[i].position = startPosition;
            }

            var pos = Bones[i].position;
            // The ray starts 50 units above the bone and goes down at most 100 units against layer
            // mask 1. A hit lifts the bone 0.7 above the ground.
            if (Physics.Raycast(pos + _raycastOffset, Vector3.down, out hit, 100, 1))
            {
                pos.y = hit.point.y + 0.7f;
                Bones[i].position = pos;

                if (rebuild && i > 0)
                {
                    // A height step above 0.5 between neighbours, or no ground under a bone,
                    // redraws the arrow with rebuild false, so the retry cannot recurse again.
                    if (
                        Mathf.Abs(Bones[i].position.y - Bones[i - 1].position.y) >
                        0.5f)
                    {
                        Show(startPosition, startForward,
                            (Bones[i - 1].position - startPosition) / Bones.Count / NormalBoneDistance / direction.magnitude, false);
                        return;
                    }
                }
            }
            else if (rebuild && i > 0)
            {
                Show(startPosition, startForward,
                    Bones[i - 1].position - startPosition, false);
                return;
            }

            _bonesPosition[i] = Bones[i].position;
        }

        for (int i = 0; i < Bones.Count - 1; i++)
        {
            Bones[i].rotation = Quaternion.LookRotation(_bonesPosition[i + 1] - _bonesPosition[i]);
        }

        gameObject.SetActive(true);
    }
}

/*
 * Picks targets by scanning lists of MapActiveObject against a targeting transform's position and
 * horizontal facing. SetTargettingTransform must run before CheckPlayerTarget or
 * CurrentRaycastTarget, because both read the stored transform and distance. CheckPlayerTarget
 * clears NearTargets and VisibleTargets, refills them through GetPlayerTargets, and then decides
 * whether PlayerCurrentTarget is replaced. The static GetTarget overloads and
 * CheckTargetByTransform need no instance. One overload scores a given list by angle and distance.
 * The other maps a hit collider back to its owner in WorldController's player or enemy lists.
 */
using System.Collections.Generic;
using UnityEngine;

public class AutoTargetController : MonoBehaviour
{

    public MapActiveObject CurrentRaycastTarget
    {
        get
        {
            RaycastHit hit;
            // Casts up to 1000 units along the stored transform's forward, using this layer mask.
            // The hit collider is resolved with the default faction None, which skips
            // WorldController.PlayerTargets and searches only EnemyTargets.
            if (Physics.Raycast(_playerTargetting.position, _playerTargetting.forward, out hit, 1000, 18433))
            {
                return GetTarget(hit.collider);
            }
            return null;
        }
    }

    [HideInInspector]
    public MapActiveObject PlayerCurrentTarget;
    [HideInInspector]
    public Vector3 PlayerCurrentTargetOffset;
    [HideInInspector]
    public List<MapActiveObject> NearTargets;
    [HideInInspector]
    public List<MapActiveObject> VisibleTargets;

    private Transform _playerTargetting;
    private float _playerAutotargetDistance;
    private MapActiveObject _currentOutlineObject;


    /// <summary>
    /// The lists are created here so that the Clear calls in CheckPlayerTarget and GetPlayerTargets
    /// never see null.
    /// </summary>
    private void Awake()
    {
        NearTargets = new List<MapActiveObject>();
        VisibleTargets = new List<MapActiveObject>();
    }

    /// <summary>
    /// Returns the active target closest in horizontal angle to the facing, skipping sender, within
    /// distance and in front. The allowed cone narrows with 3D distance: at 0 units nearness is 1
    /// and maxAngle is 30°, at 500 units it is 10.5°, at 1000 units 4°. The weight shrinks the
    /// angle by up to 30% for near targets. So a target at 0 units and 10° (weight 7) beats one at
    /// 500 units and 9° (weight 0.85 × 9 = 7.65). The start value of 90 exceeds any weight an angle
    /// under 30° can give.
    /// </summary>
    public static MapActiveObject GetTarget(Transform targetting, List<MapActiveObject> targets, float distance, MapActiveObject sender = null)
    {
        MapActiveObject result = null;
        Vector3 forward = new Vector3(targetting.forward.x, 0, targetting.forward.z);
        forward.Normalize();
        float targetWeight = 90.0f;
        for (int i = 0; i < targets.Count; i++)
        {
            if (!targets[i].isActive || sender != null && sender == targets[i])
            {
                continue;
            }
            Vector3 toTarget = targets[i].center - targetting.position;
            if (toTarget.magnitude < distance)
            {
                // The dot product with the unflattened forward rejects targets behind the
                // transform. Distance was measured in 3D, but the angle below uses only the
                // horizontal parts.
                if (Vector3.Dot(toTarget, targetting.forward) > 0)
                {
                    float nearness = (1000 - toTarget.magnitude) / 1000;
                    float maxAngle = 4 + 26 * nearness * nearness;
                    if (maxAngle < 1.0f)
                    {
                        maxAngle = 1.0f;
                    }
                    float angle = Vector3.Angle(Vector3.Scale(toTarget, new Vector3(1, 0, 1)).normalized, forward);
                    float weight = (1 - 0.3f * nearness) * angle;
                    if (angle < maxAngle && weight < targetWeight)
                    {
                        targetWeight = weight;
                        result = targets[i];
                    }
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Any faction other than None searches PlayerTargets first, and any faction other than Friend
    /// then searches EnemyTargets. So None checks enemies only, Friend checks players only, and
    /// other factions check both, with players winning. Returns null when neither list owns the
    /// collider.
    /// </summary>
    public static MapActiveObject GetTarget(Collider collider, DestroybleObject.Faction faction = DestroybleObject.Faction.None)
    {
        if (faction != DestroybleObject.Faction.None)
        {
            for (int i = 0; i < WorldController.PlayerTargets.Count; i++)
            {
                if (WorldController.PlayerTargets[i].HasCollider(collider))
                {
                    return WorldController.PlayerTargets[i];
                }
            }
        }
        if (faction != DestroybleObject.Faction.Friend)
        {
            for (int i = 0; i < WorldController.EnemyTargets.Count; i++)
            {
                if (WorldController.EnemyTargets[i].HasCollider(collider))
                {
                    return WorldController.EnemyTargets[i];
                }
            }
        }
        return null;
    }

    /// <summary>
    /// An inactive current target is dropped, and the call is treated as a forced reset. Without a
    /// reset, the current target is kept and re-added to NearTargets if the cone scan missed it.
    /// With a reset, a found target replaces it; a null result leaves the old value in place.
    /// </summary>
    public void CheckPlayerTarget(bool resetTarget, Transform targetingTransform = null)
    {
        if (PlayerCurrentTarget != null && !PlayerCurrentTarget.isActive)
        {
            ResetTarget();
            resetTarget = true;
        }
        NearTargets.Clear();
        VisibleTargets.Clear();
        // A passed targetingTransform overrides the stored one for this scan only.
        MapActiveObject foundTarget = GetPlayerTargets(_playerAutotargetDistance, targetingTransform ?? _playerTargetting);
        if (!resetTarget)
        {
            if (PlayerCurrentTarget != null && !NearTargets.Contains(PlayerCurrentTarget))
            {
                NearTargets.Add(PlayerCurrentTarget);
            }
        }
        else if (foundTarget != null)
        {
            PlayerCurrentTarget = foundTarget;
            PlayerCurrentTargetOffset = Vector3.zero;
        }
    }

    /// <summary>
    /// Uses the same cone and weight as the static GetTarget, applied to
    /// WorldController.TankDuelistMapActiveList. NearTargets gets every cone member of any faction.
    /// Only a non-Friend target with weight below 1 can be returned, so at 0 units it must lie
    /// within about 1.43° (0.7 × 1.43 ≈ 1).
    /// </summary>
    public MapActiveObject GetPlayerTargets(float distance, Transform targetingTransform)
    {
        List<MapActiveObject> targets = WorldController.TankDuelistMapActiveList;
        MapActiveObject result = null;
        NearTargets.Clear();
        VisibleTargets.Clear();
        Vector3 forward = new Vector3(targetingTransform.forward.x, 0, targetingTransform.forward.z);
        forward.Normalize();
        float targetWeight = 90.0f;
        for (int i = 0; i < targets.Count; i++)
        {
            if (!targets[i].isActive)
            {
                continue;
            }

            Vector3 toTarget = targets[i].center - targetingTransform.position;

            if (toTarget.magnitude < distance)
            {
                if (Vector3.Dot(toTarget, targetingTransform.forward) > 0)
                {

                    RaycastHit hit;
                    // The sight ray uses a layer mask different from CurrentRaycastTarget's. A
                    // target counts as visible only when the first collider hit belongs to it.
                    if (Physics.Raycast(targetingTransform.position, toTarget, out hit, 1000, 18689) &&
                        targets[i].HasCollider(hit.collider))
                    {
                        VisibleTargets.Add(targets[i]);
                    }

                    // From here on toTarget is horizontal, so nearness in this method depends on
                    // ground distance, unlike the static GetTarget.
                    toTarget = Vector3.Scale(toTarget, new Vector3(1, 0, 1));

                    float nearness = (1000 - toTarget.magnitude) / 1000;
                    float maxAngle = 4 + 26 * nearness * nearness;
                    if (maxAngle < 1.0f)
                    {
                        maxAngle = 1.0f;
                    }
                    float angle = Vector3.Angle(Vector3.Scale(toTarget, new Vector3(1, 0, 1)).normalized, forward);
                    float weight = (1 - 0.3f * nearness) * angle;
                    if (angle < maxAngle)
                    {
                        NearTargets.Add(targets[i]);
                        if (targets[i].faction != DestroybleObject.Faction.Friend &&
                            weight < 1f &&
                            weight < targetWeight)
                        {
                            targetWeight = weight;
                            result = targets[i];
                        }
                    }
                }
            }
        }
        return result;
    }

    public void ResetTarget()
    {
        PlayerCurrentTarget = null;
        PlayerCurrentTargetOffset = Vector3.zero;
    }

    public void SetTargettingTransform(Transform targetting, float distance)
    {
        _playerTargetting = targetting;
        _playerAutotargetDistance = distance;
    }

    /// <summary>
    /// Casts the same ray as CurrentRaycastTarget, but from any transform, and passes the faction
    /// through to choose which lists are searched.
    /// </summary>
    public static MapActiveObject CheckTargetByTransform(Transform transform, DestroybleObject.Faction faction)
    {
        RaycastHit hit;
        if (Physics.Raycast(transform.position, transform.forward, out hit, 1000, 18433))
        {
            return GetTarget(hit.collider, faction);
        }
        return null;
    }
}

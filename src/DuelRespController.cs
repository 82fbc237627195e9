/*
 * Brings destroyed objects back after a delay at a waypoint of RespPoints. The waypoint chosen is
 * the one whose nearest active MapActiveObject is farthest away. Resp schedules Place on a tracked
 * Timer, so Clear can cancel returns that are still pending. Place resets the pose and velocities,
 * reactivates the object, reruns Init and resets the tank components it finds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>Respawns destroyed tanks: after the delay the tank comes back, restored, at the spawn point farthest from the other tanks.</summary>
public class DuelRespController : MonoBehaviour
{
    public RCC_AIWaypointsContainer RespPoints;

    private readonly List<Timer> timers = new List<Timer>();

    public virtual Transform GetPoint(MapActiveObject target)
    {
        return ChoosePoint(RespPoints);
    }

    public Transform ChoosePoint(RCC_AIWaypointsContainer points)
    {
        // With no points, the controller's own transform is used.
        if (points == null || points.waypoints.Count == 0) return transform;
        var others = FindObjectsOfType<MapActiveObject>().Where(x => x.isActive).Select(x => x.position).ToList();
        // Each point scores its squared distance to the nearest active object, and the highest
        // score wins. Nearest distances of 9 and 25 pick the second point. With no active objects
        // every score is 0, and the first waypoint wins.
        return points.waypoints
            .OrderByDescending(p => others.Count == 0 ? 0 : others.Min(o => (o - p.position).sqrMagnitude))
            .First();
    }

    public void Resp(DestroybleObject target, float delay, Action onDone = null)
    {
        // A zero or negative delay places the object at once, without a timer.
        if (delay <= 0)
        {
            Place(target, onDone);
            return;
        }
        // Declared before it is assigned so the callback can remove its own timer from the list.
        Timer timer = null;
        timer = Timer.StartTimer(delay, () =>
        {
            timers.Remove(timer);
            // A target destroyed during the wait compares equal to null and is skipped.
            if (target != null) Place(target, onDone);
        });
        timers.Add(timer);
    }

    private void Place(DestroybleObject target, Action onDone)
    {
        var machine = target as MapActiveObject;
        Transform point = machine != null ? GetPoint(machine) : ChoosePoint(RespPoints);
        target.transform.position = point.position;
        target.transform.rotation = point.rotation;
        if (target.rigidbody != null)
        {
            target.rigidbody.velocity = Vector3.zero;
            target.rigidbody.angularVelocity = Vector3.zero;
        }
        target.gameObject.SetActive(true);
        // Init runs after activation and after the pose reset, so the object starts active in its
        // new place.
        target.Init();
        var physics = target.GetComponent<TankPhysics>();
        if (physics != null) physics.ResetDie();
        var duelist = target.GetComponent<TankDuelist>();
        if (duelist != null) duelist.ReInit();
        onDone?.Invoke();
    }

    public void Clear()
    {
        foreach (var timer in timers) timer.Stop();
        timers.Clear();
    }
}

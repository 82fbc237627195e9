/*
 * Tags a border object with how it reacts, and exposes ReturnTarget's position, or zero when there
 * is none, as ReturnPoint.
 */
using UnityEngine;

public class WorldBorder : MonoBehaviour
{
    public enum BorderType
    {
        Death,
        Return,
        Leave,
    }

    public BorderType Type = BorderType.Death;
    public Transform ReturnTarget = null;

    public Vector3 ReturnPoint
    {
        get { return ReturnTarget == null ? Vector3.zero : ReturnTarget.position; }
    }
}

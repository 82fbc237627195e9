/*
 * Holds a four-cornered play area and offers static helpers: one tests whether a point lies inside
 * it, and one picks a random reachable point near a target on the NavMesh. Awake registers the
 * single instance and turns each edge into line coefficients, which the static methods read
 * through that instance.
 */
using UnityEngine;
using UnityEngine.AI;

public class RandomNavigation : MonoBehaviour
{
    private static RandomNavigation _instantiate;

    public Transform LeftTop;
    public Transform RightTop;
    public Transform LeftBot;
    public Transform RightBot;
    public Transform Center;

    private Vector3 _leftKoef;
    private Vector3 _rightKoef;
    private Vector3 _topKoef;
    private Vector3 _botKoef;
    
    /// <summary>
    /// Returns Vector3.zero when no instance is registered.
    /// </summary>
    public static Vector3 center { get { return _instantiate == null ? Vector3.zero : _instantiate.Center.position; } }

    private Vector3 _upOffset = new Vector3(0f, 50f, 0f);

    private void Awake()
    {
        _instantiate = this;
        _leftKoef = GetKoef(LeftTop.position, LeftBot.position);
        _rightKoef = GetKoef(RightTop.position, RightBot.position);
        _topKoef = GetKoef(LeftTop.position, RightTop.position);
        _botKoef = GetKoef(LeftBot.position, RightBot.position);
    }

    /// <summary>
    /// Gives the line a*x + b*z + c = 0 through both points in the XZ plane, stored as (a, b, c).
    /// For example, (0,0,10) and (10,0,10) give (0, 10, -100), which is z = 10.
    /// </summary>
    private Vector3 GetKoef(Vector3 point, Vector3 point2)
    {
        Vector3 result = Vector3.zero;
        result.x = point.z - point2.z;
        result.y = point2.x - point.x;
        result.z = point.x * point2.z - point2.x * point.z;
        return result;
    }

    private void OnDestroy()
    {
        _instantiate = null;
    }
    
    /// <summary>
    /// Solves the left and right edges for x and the top and bottom edges for z, and requires the
    /// point to lie strictly between them. It returns false when no instance exists.
    /// </summary>
    public static bool CheckBorder(Vector3 point)
    {
        if (_instantiate == null)
        {
            return false;
        }

        return
           point.x > (-_instantiate._leftKoef.y * point.z - _instantiate._leftKoef.z) / _instantiate._leftKoef.x &&
           point.x < (-_instantiate._rightKoef.y * point.z - _instantiate._rightKoef.z) / _instantiate._rightKoef.x && 
           point.z < (-_instantiate._topKoef.x * point.x - _instantiate._topKoef.z) / _instantiate._topKoef.y && 
           point.z > (-_instantiate._botKoef.x * point.x - _instantiate._botKoef.z) / _instantiate._botKoef.y;
    }

    /// <summary>
    /// Makes up to 10 attempts. Each one stretches the vector from basePoint to point by a random
    /// amount within ±deltaDistance and shifts it sideways within ±deltaSide. It then samples the
    /// NavMesh within deltaDistance using area mask 1. If every attempt fails, it returns point.
    /// </summary>
    public static Vector3 GetPoint(Vector3 basePoint, Vector3 point, float deltaDistance, float deltaSide)
    {
        for (int i = 0; i < 10; ++i)
        {
            float deltaDirection = Random.Range(-deltaDistance, deltaDistance);
            Vector3 direction = point - basePoint;
            direction += direction.normalized * deltaDirection;
            float deltaRoute = Random.Range(-deltaSide, deltaSide);
            direction += new Vector3(direction.z, 0f, -direction.x).normalized * deltaRoute;
            NavMeshHit hit;
            if (NavMesh.SamplePosition(basePoint + direction, out hit, deltaDistance, 1))
            {
                return hit.position;
            }
        }
        return point;
    }
}

using System.Collections.Generic;
using UnityEngine;

public class StaticNavigation : MonoBehaviour
{
    /// <summary>
    /// Маршрут обхода основной арены
    /// </summary>
    public EnemyRespPoint RoundBig;

    /// <summary>
    /// Маршрут обхода малой арены
    /// </summary>
    public EnemyRespPoint RoundSmall;

    /// <summary>
    /// Остальные точки
    /// </summary>
    public EnemyRespPoint OtherPoints;

    /// <summary>
    /// Трансформ точки маршрута обхода центра
    /// </summary>
    public Transform Center;

    /// <summary>
    /// Трансформ точки маршрута обхода левой-верхней части
    /// </summary>
    public Transform LeftTop;

    /// <summary>
    /// Трансформ точки маршрута обхода верхней-правой части
    /// </summary>
    public Transform RightTop;

    /// <summary>
    /// Трансформ точки маршрута обхода левой-нижней части
    /// </summary>
    public Transform LeftBot;

    /// <summary>
    /// Трансформ точки маршрута обхода нижней-правой части
    /// </summary>
    public Transform RightBot;

    /// <summary>
    /// Поиск круговорта
    /// </summary>
    /// <param name="from">Начало отсчета</param>
    /// <param name="minDist">минимальная дистанция</param>
    /// <param name="maxDist">максимальная дистанция</param>
    /// <param name="forward">направление, с учетом которого искать круговорт</param>
    public Vector3 GetRound(Vector3 from, float minDist, float maxDist, Vector3 forward, float recomendedDot = 1)
    {
        var big = NearestPoints(from, RoundBig, minDist, maxDist, forward, recomendedDot);
        var small = NearestPoints(from, RoundSmall, minDist, maxDist, forward, recomendedDot);

        var count = Mathf.Max(big.Count, small.Count);
        for (int i = 0; i < count; i++)
        {
            if (small.Count <= i)
            {
                return big[i].Value;
            }

            if (big.Count <= i)
            {
                return small[i].Value;
            }

            UnityEngine.AI.NavMeshHit hit;
            if (UnityEngine.AI.NavMesh.SamplePosition(from, out hit, 2f, 1))
            {
                UnityEngine.AI.NavMeshPath smallPath = new UnityEngine.AI.NavMeshPath();
                UnityEngine.AI.NavMeshPath bigPath = new UnityEngine.AI.NavMeshPath();
                UnityEngine.AI.NavMesh.CalculatePath(hit.position, small[i].Value, 1, smallPath);
                UnityEngine.AI.NavMesh.CalculatePath(hit.position, big[i].Value, 1, bigPath);

                if (smallPath.corners.Length == 2)
                {
                    if (bigPath.corners.Length == 2)
                    {
                        return (Random.Range(-small[i].Key, big[i].Key) >= 0 ? small[i] : big[i]).Value;
                    }
                    return small[i].Value;
                }

                if (bigPath.corners.Length == 2)
                {
                    return big[i].Value;
                }
            }
        }

        return from;
    }

    /// <summary>
    /// Поиск свободной точки из всех списков
    /// </summary>
    /// <param name="from">Начало отсчета</param>
    /// <param name="minDist">минимальная дистанция</param>
    /// <param name="maxDist">максимальная дистанция</param>
    /// <param name="forward">направление, с учетом которого искать свободную точку</param>
    public Vector3 GetFreePoint(Vector3 from, float minDist, float maxDist, Vector3 forward, float recomendedDot = 1)
    {
        var nearest = NearestPoints(from, new EnemyRespPoint[] { RoundBig, RoundSmall, OtherPoints }, minDist, maxDist, forward, recomendedDot);

        for (int i = 0; i < nearest.Count; i++)
        {
            UnityEngine.AI.NavMeshHit hit;
            if (UnityEngine.AI.NavMesh.SamplePosition(from, out hit, 2f, 1))
            {
                UnityEngine.AI.NavMeshPath path = new UnityEngine.AI.NavMeshPath();
                UnityEngine.AI.NavMesh.CalculatePath(hit.position, nearest[i].Value, 1, path);

                if (path.corners.Length == 2)
                {
                    return nearest[i].Value;
                }
            }
        }

        return from;
    }

    /// <summary>
    /// Сортированный по значимости список ближайших точек
    /// </summary>
    /// <param name="from">Начало отсчета</param>
    /// <param name="minDist">минимальная дистанция</param>
    /// <param name="maxDist">максимальная дистанция</param>
    /// <param name="forward">направление, с учетом которого отсортировать</param>
    public List<ValuePair<float, Vector3>> NearestPoints(Vector3 from, EnemyRespPoint waypoints, float minDist, float maxDist, Vector3 forward, float recomendedDot = 1)
    {
        var result = new List<ValuePair<float, Vector3>>();
        for (int i = 0; i < waypoints.Points.Count; i++)
        {
            var point = waypoints.Points[i] - from;
            var d = Vector3.Dot(forward.normalized, point.normalized);
            var m = point.magnitude;
            if (m > minDist && m < maxDist)
            {
                result.Add(new ValuePair<float, Vector3>(m + (Mathf.Abs(recomendedDot - d) + ((d < 0) ? 1 : 0)) * m * 10, waypoints.Points[i]));
            }
        }

        if (result.Count > 1)
        {
            result.Sort(result[0]);
        }

        return result;
    }

    /// <summary>
    /// Сортированный по значимости список ближайших точек
    /// </summary>
    /// <param name="from">Начало отсчета</param>
    /// <param name="minDist">минимальная дистанция</param>
    /// <param name="maxDist">максимальная дистанция</param>
    /// <param name="forward">направление, с учетом которого отсортировать</param>
    public List<ValuePair<float, Vector3>> NearestPoints(Vector3 from, EnemyRespPoint[] waypoints, float minDist, float maxDist, Vector3 forward, float recomendedDot = 1)
    {
        var result = new List<ValuePair<float, Vector3>>();
        for (int i = 0; i < waypoints.Length; i++)
        {
            for (int j = 0; j < waypoints[i].Points.Count; j++)
            {
                var point = waypoints[i].Points[j] - from;
                var d = Vector3.Dot(forward.normalized, point.normalized);
                var m = point.magnitude;
                if (m > minDist && m < maxDist)
                {
                    result.Add(new ValuePair<float, Vector3>(m + (Mathf.Abs(recomendedDot - d) + ((d < 0) ? 1 : 0)) * m * 10, waypoints[i].Points[j]));
                }
            }
        }

        if (result.Count > 1)
        {
            result.Sort(result[0]);
        }
        return result;
    }
}

/*
 * Serializable spawn data: each survival wave has a time and groups giving a count range, a
 * vehicle object and spawn points.
 */
using UnityEngine;

public class EnemyRespController : MonoBehaviour
{
    [System.Serializable]
    public class SurvivalWave
    {
        public EnemyRespCount[] EnemyResp;
        public float Time;
    }

    [System.Serializable]
    public class EnemyRespCount
    {
        public int MinCount;
        public int MaxCount;
        public GameObject Vehicles;
        public EnemyRespPoint[] RespPoints;
    }
}

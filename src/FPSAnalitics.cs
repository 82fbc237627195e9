/*
 * Samples the frame rate ten times, once per half second of real time, into an array, then
 * destroys its own game object.
 */
using UnityEngine;

public class FPSAnalitics : MonoBehaviour 
{

    int counter;
    float[] times;
    const float fpsMeasurePeriod = 0.5f;
    private int m_FpsAccumulator = 0;
    private float m_FpsNextPeriod = 0;
    private int m_CurrentFps;

    void Start()
    {
        m_FpsNextPeriod = Time.realtimeSinceStartup + fpsMeasurePeriod;
        counter = 0;
        times = new float[10];
    }

    void Update()
    {
        if (counter >= times.Length) return;
        m_FpsAccumulator++;
        if (Time.realtimeSinceStartup > m_FpsNextPeriod)
        {
            // Frames counted over a 0.5 s period are divided by the period, so 30 frames gives 60
            // fps.
            m_CurrentFps = (int)(m_FpsAccumulator / fpsMeasurePeriod);
            m_FpsAccumulator = 0;
            m_FpsNextPeriod += fpsMeasurePeriod;
            times[counter] = m_CurrentFps;
            counter++;
            if (counter == times.Length)
            {
                Destroy(gameObject);
            }
        }
    }
}

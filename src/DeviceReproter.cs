/*
 * Measures the average frame rate over a stretch of real time and logs it, with the device model,
 * as an analytics event. GetInstance creates one persistent object on first use to host the
 * coroutine, so callers need no object of their own in the scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>Reports the device's frame rate: RecordFramerate waits, then counts the frames of a period and sends the average.</summary>
public class DeviceReproter : MonoBehaviour
{
    private static DeviceReproter instance;

    public static DeviceReproter GetInstance()
    {
        if (instance == null)
        {
            instance = new GameObject("DeviceReproter").AddComponent<DeviceReproter>();
            DontDestroyOnLoad(instance.gameObject);
        }
        return instance;
    }

    public void RecordFramerate(float delay, float period)
    {
        StartCoroutine(Record(delay, period));
    }

    private IEnumerator Record(float delay, float period)
    {
        // Realtime waits ignore Time.timeScale, so a paused game does not stretch either wait.
        yield return new WaitForSecondsRealtime(delay);
        int frames = Time.frameCount;
        float start = Time.realtimeSinceStartup;
        yield return new WaitForSecondsRealtime(period);
        // Frames advanced divided by seconds elapsed: 300 frames in 5.0 s gives 60, which is cast
        // to int when logged.
        float fps = (Time.frameCount - frames) / (Time.realtimeSinceStartup - start);
        Amplitude.Instance.logEvent("device_fps", new Dictionary<string, object> { { "fps", (int)fps }, { "device", SystemInfo.deviceModel } });
    }
}

/*
 * Countdown timers kept in one static list and advanced every frame by a single hidden Runner that
 * persists across scenes. Creating a timer registers it, Stop removes it, and Tick subtracts each
 * frame's delta, clamping at zero. onUpdate fires every interval and once more at zero, and onEnd
 * then runs after the timer has already stopped.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>A countdown run by the player loop: onUpdate gets the seconds left every interval, onEnd runs at zero. Unscaled timers ignore Time.timeScale.</summary>
public class Timer
{
    private class Runner : MonoBehaviour
    {
        private void Update()
        {
            Tick();
        }
    }

    private static readonly List<Timer> timers = new List<Timer>();
    private static Runner runner;

    private readonly Action onEnd;
    private readonly Action<float> onUpdate;
    private readonly bool unscaled;
    private readonly float interval;
    private float sinceUpdate;

    public bool isActive { get; private set; }
    public float TimeLeft { get; private set; }

    /// <summary>
    /// This form makes a scaled timer with no update callback.
    /// </summary>
    public Timer(float seconds, Action onEnd) : this(seconds, onEnd, false, null, 0)
    {
    }

    private Timer(float seconds, Action onEnd, bool unscaled, Action<float> onUpdate, float interval)
    {
        TimeLeft = seconds;
        this.onEnd = onEnd;
        this.unscaled = unscaled;
        this.onUpdate = onUpdate;
        this.interval = interval;
        isActive = true;
        if (runner == null)
        {
            runner = new GameObject("Timers").AddComponent<Runner>();
            UnityEngine.Object.DontDestroyOnLoad(runner.gameObject);
        }
        timers.Add(this);
    }

    public static Timer StartTimer(float seconds, Action onEnd, bool unscaled = false, Action<float> onUpdate = null, float interval = 0)
    {
        return new Timer(seconds, onEnd, unscaled, onUpdate, interval);
    }

    public static void Stop(Timer timer)
    {
        if (timer != null) timer.Stop();
    }

    public static void StopAll()
    {
        // Walks a copy, because Stop removes timers from the list.
        foreach (var timer in timers.ToArray()) timer.Stop();
    }

    public void Stop()
    {
        isActive = false;
        timers.Remove(this);
    }

    private static void Tick()
    {
        // Walks a copy so that callbacks which start or stop timers do not change the list being
        // enumerated.
        foreach (var timer in timers.ToArray())
        {
            if (!timer.isActive) continue;
            float delta = timer.unscaled ? Time.unscaledDeltaTime : Time.deltaTime;
            timer.TimeLeft = Mathf.Max(0, timer.TimeLeft - delta);
            timer.sinceUpdate += delta;
            // An interval of 0 calls onUpdate every frame; for example, with interval 1 and 0.4 s
            // frames it fires once sinceUpdate reaches 1.2, and always a last time at 0.
            if (timer.onUpdate != null && (timer.sinceUpdate >= timer.interval || timer.TimeLeft <= 0))
            {
                timer.sinceUpdate = 0;
                timer.onUpdate(timer.TimeLeft);
            }
            // isActive is checked again because onUpdate may have stopped the timer.
            if (timer.TimeLeft <= 0 && timer.isActive)
            {
                // Stopped before onEnd, so onEnd may start a new timer without this one firing
                // again.
                timer.Stop();
                if (timer.onEnd != null) timer.onEnd();
            }
        }
    }
}

/*
 * Counts down to nextReset using SynchronizedTime and redraws about every half second of unscaled
 * time. Days appear only when at least one remains, and seconds only when under a day is left,
 * with Russian suffixes when that language is set. Once the time has passed the object hides
 * itself, which also stops Update.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardTimer : MonoBehaviour
{
    [SerializeField]
    private Text day;
    [SerializeField]
    private Text hour;
    [SerializeField]
    private Text min;
    [SerializeField]
    private Text sec;

    private DateTime nextReset;
    private float delayTimer;
    /// <summary>
    /// Threshold in seconds. A remaining time above it calls LeaderboardWindow.Reset and raises the
    /// threshold to that time; for example, 750000 s remaining triggers a reset and sets the
    /// threshold to 750000.
    /// </summary>
    private double timeToReset = 700000;

    public void Show(DateTime nextReset)
    {
        this.nextReset = nextReset;
        Refresh();
        gameObject.SetActive(true);
    }

    private void Refresh()
    {
        // TimeSpan fields are parts, not totals, so 1 day 3 h 5 min shows 1d, 03h, 05m.
        TimeSpan timer = nextReset - SynchronizedTime.Time;
        if (timer.TotalSeconds < 0)
        {
            Hide();
            return;
        }
        if (timer.Days > 0)
        {
            day.text = timer.Days.ToString() + (Localizator.GetLanguage() == SystemLanguage.Russian ? 'д' : 'd');
            day.gameObject.SetActive(true);
        }
        else day.gameObject.SetActive(false);

        hour.text = timer.Hours.ToString("00") + (Localizator.GetLanguage() == SystemLanguage.Russian ? 'ч' : 'h');
        min.text = timer.Minutes.ToString("00") + (Localizator.GetLanguage() == SystemLanguage.Russian ? 'м' : 'm');

        if (timer.Days <= 0)
        {
            sec.text = timer.Seconds.ToString("00") + (Localizator.GetLanguage() == SystemLanguage.Russian ? 'с' : 's');
            sec.gameObject.SetActive(true);
        }
        else sec.gameObject.SetActive(false);

        delayTimer = 0;

        if (timeToReset < timer.TotalSeconds)
        {
            LeaderboardWindow.Reset();
            timeToReset = timer.TotalSeconds;
        }
    }

    private void Update()
    {
        delayTimer += Time.unscaledDeltaTime;
        // delayTimer is cleared inside Refresh, so this fires roughly every 0.5 s, and unscaled
        // time keeps it running when timeScale is 0.
        if (delayTimer > 0.5f) Refresh();
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}

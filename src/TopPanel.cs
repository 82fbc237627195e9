/*
 * Match HUD panel with a countdown timer, an online indicator and a battle-start banner.
 * StartTimer runs a Timer that reports every 0.1s to TimerUpdate, which shows mm:ss with a
 * blinking separator above 11s and, below that, a large per-second countdown with a pop animation
 * and a tick sound. Awake subscribes the indicator to DataBasePing.OnCheck, and OnDestroy removes
 * it.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Dordevel;

public class TopPanel : ElementAnimator
{
    public Text TimerMinutes;
    public Text TimerSeconds;
    public Text TimerSeporate;
    public NameTextField Name;
    public Image HealthBar;

    public EasyHideAnimator TimerField;

    [SerializeField]
    private Color onlineStatusColor;

    [SerializeField]
    private Color offlineStatusColor;

    [SerializeField]
    private Image onlineStatus;
    
    [SerializeField]
    private Text startText;

    [SerializeField]
    private Text endText;

    private Timer timer;

    private Vector3 startTextPosition;
    
    private Sequence endTimerSequence;
    private int endTimerLastTime;
    private bool endTimerStarted;

    
    /// <summary>
    /// Returns 0 when no timer is running, including after the timer has finished.
    /// </summary>
    public float TimeLeft
    {
        get
        {
            if (timer == null)
            {
                return 0;
            }
            return timer.TimeLeft;
        }
    }
	
    public void StartTimer(float seconds, Action onEnd)
    {
        // Stops any running timer, so only one countdown drives the panel.
        if (timer != null)
        {
            Timer.Stop(timer);
        }

        TimerField.Init(false);
        TimerField.InstantShow();
        
        startText.gameObject.SetActive(false);

        endTimerStarted = false;

        ShowTexts(false);
        
        timer = Timer.StartTimer(seconds, () =>
        {
            if (onEnd != null)
            {
                onEnd();
            }
            // Cleared after onEnd, so TimeLeft reads 0 once the match time is up.
            timer = null;
        }, false, TimerUpdate, 0.1f);
    }

    private void TimerUpdate(float timeLeft)
    {
        // For example, 75.7s shows "1" and "15", with ":" because the fraction 0.7 is over 0.5;
        // the separator therefore blinks once per second.
        if (timeLeft >= 11)
        {
            var len = (int)timeLeft;
            TimerMinutes.text = "" + (len/60).ToString("#0");
            TimerSeconds.text = "" + (len%60).ToString("00");
            TimerSeporate.text = timeLeft % 1f > 0.5f ? ":" : " " ;
        }
        else
        {
            // Acts once per whole second; the first pass below 11 also swaps the mm:ss texts for
            // the single large number.
            if (endTimerLastTime != (int)timeLeft)
            {
                if (!endTimerStarted)
                {
                    endTimerStarted = true;
                    
                    ShowTexts(true);
                }
                endTimerLastTime = (int)timeLeft;
                endText.text = "" + endTimerLastTime;

                if (endTimerSequence != null)
                {
                    endTimerSequence.Kill();
                }

                endTimerSequence = DOTween.Sequence();
                endTimerSequence.Append(endText.transform.DOScale(1f, 0.3f));
                endTimerSequence.AppendInterval(0.3f);
                
                // On 0 the number is left at full size instead of shrinking away.
                if (endTimerLastTime > 0)
                {
                    endTimerSequence.Append(endText.transform.DOScale(0f, 0.3f));
                }

                SoundManager.Play("timer_tick");
            }
        }
    }

    private void ShowTexts(bool endtimer)
    {
        TimerMinutes.gameObject.SetActive(!endtimer);
        TimerSeconds.gameObject.SetActive(!endtimer);
        TimerSeporate.gameObject.SetActive(!endtimer);
        endText.gameObject.SetActive(endtimer);
        // Starts the large number at scale 0, so each second pops in from nothing.
        endText.transform.localScale = Vector3.zero;
    }
    

    private void OnDestroy()
    {
        if (timer != null)
        {
            Timer.Stop(timer);
        }

        DataBasePing.OnCheck.RemoveListener(CheckOnlineStatus);
    }

    public void TestEndMatch()
    {
    }

    private void CheckOnlineStatus(bool status)
    {
        onlineStatus.color = status ? onlineStatusColor : offlineStatusColor;
    }

    private void Awake()
    {
        CheckOnlineStatus(DataBasePing.IsOnline);
        DataBasePing.OnCheck.AddListener(CheckOnlineStatus);
    }

    public void ShowBattleStart()
    {
        // Rounds the remaining time up; for example, 89.2s shows "1:30".
        var timeSec = (float)Math.Ceiling(TimeLeft);
        startText.text = Localizator.s("battle_start") + "\n" + Math.Floor(timeSec / 60f).ToString("#0") + ":" + (timeSec % 60f).ToString("00");
        startText.transform.localScale = Vector3.zero;
        // The first call records the banner's layout position; later calls restore it, because the
        // animation moves the banner to the local origin.
        if (startTextPosition == default(Vector3))
        {
            startTextPosition = startText.transform.localPosition;
        }
        else
        {
            startText.transform.localPosition = startTextPosition;
        }

        startText.gameObject.SetActive(true);
        
        var seq = DOTween.Sequence();
        seq.AppendInterval(0.1f);
        seq.Append(startText.transform.DOScale(1f, 0.2f));
        seq.AppendInterval(1f);
        // Moves the banner to the panel's origin while shrinking it to 0 over the same 0.6s.
        seq.Append(startText.transform.DOLocalMove(Vector3.zero, 0.6f));
        seq.Join(startText.transform.DOScale(0f, 0.6f));
        seq.OnComplete(() =>
        {
          startText.gameObject.SetActive(false);  
        });
    }
}

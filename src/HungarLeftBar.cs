/*
 * Left menu bar with a premium shop button and a time-limited sale button. Every show or hide
 * entry point first runs Init once, which takes the IElementAnimator on this object, and the show
 * variants then call Refresh. Refresh decides which buttons are visible and, while the sale has no
 * more than a day left, runs a coroutine that counts down on the button.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Dordevel;

public class HungarLeftBar : MonoBehaviour
{
    [SerializeField]
    private GameObject premButton;
    [SerializeField]
    private GameObject saleButton;
    [SerializeField]
    private Text saleButtonTimer;

    private IElementAnimator animator;
    private bool initialized;
    /// <summary>
    /// Refresh stops this coroutine before it may start a new one, so only one countdown runs at a
    /// time.
    /// </summary>
    private Coroutine saleTimerCoroutine;

    public void Init()
    {
        if (initialized)
            return;
        animator = GetComponent<IElementAnimator>();
        if (animator != null)
            animator.Init(false);
        initialized = true;
    }

    public void Show()
    {
        Init();
        animator.Show();
        Refresh();
    }

    public void Hide()
    {
        Init();
        animator.Hide();
    }

    public void InstantShow()
    {
        Init();
        animator.InstantShow();
        Refresh();
    }

    public void InstantHide()
    {
        Init();
        animator.InstantHide();
    }
    
    public void PremiumShop()
    {
        Dordevel.UI.ScreenController.Show<PremiumShopWindow>();
    }

    public void SalePopup()
    {
        global::SalePopup.ShowStatic("button");
    }

    public void Refresh()
    {
        // The premium button appears only for non-premium players who have completed the premium
        // tutorial or are on tutorial steps 22 to 25.
        if (StaticData.IsPremium == false && 
            (SavePrefs.HasKey("PremiumTutorial_complete") || (HungarTutorial.GetStep() > 21 && HungarTutorial.GetStep() < 26)))
            premButton.SetActive(true);
        else
            premButton.SetActive(false);
        if (saleTimerCoroutine != null)
            StopCoroutine(saleTimerCoroutine);
        // The sale button stays hidden until the tutorial is finished and inactive and while no
        // sale is available.
        if (HungarTutorial.isActive || HungarTutorial.GetStep() < HungarTutorial.LastStep || global::SalePopup.CheckAvaible() == false)
        {
            saleButton.SetActive(false);
            Debug.Log("SaleButton Locked");
        }
        else
        {
            TimeSpan deltaTime = global::SalePopup.TimeLeft();
            // Shown only with 0 to 1 day left; 30 hours is 1.25 days and stays hidden.
            if (deltaTime.TotalDays <= 1 && deltaTime.TotalDays >= 0)
            {
                saleButton.SetActive(true);
                saleTimerCoroutine = StartCoroutine(SaleTimerUpdate(deltaTime));
            }
            else
            {
                saleButton.SetActive(false);
                Debug.Log("SaleButton Locked by time: " + deltaTime.TotalDays);
            }
        }
    }

    /// <summary>
    /// Redraws the countdown every 0.1 s of real time, so it keeps running when timeScale is 0. It
    /// rereads the remaining time on each tick and hides the button once that goes negative.
    /// </summary>
    private IEnumerator SaleTimerUpdate(TimeSpan time)
    {
        var delay = new WaitForSecondsRealtime(0.1f);
        TimeSpan deltaTime = time;
        while (deltaTime.TotalDays >= 0)
        {
            saleButtonTimer.text = deltaTime.Hours.ToString("00") + ":" + deltaTime.Minutes.ToString("00") + ":" + deltaTime.Seconds.ToString("00");
            yield return delay;
            deltaTime = global::SalePopup.TimeLeft();
        }
        saleButton.SetActive(false);
    }
}

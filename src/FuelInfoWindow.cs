/*
 * Popup that shows the player's fuel against a 12-unit tank and offers two refills: a rewarded
 * video that adds 4 fuel, or paying premium currency at one unit per missing fuel to fill the
 * tank. Show redraws the gauge and subscribes to player parameter changes so the gauge updates
 * while the popup is open. It also picks the refill or full-tank layout and starts a coroutine
 * that redraws the countdown to the next fuel unit every 0.1 s of real time. Hide unsubscribes and
 * stops that coroutine, and OnDestroy unsubscribes again for a popup destroyed while shown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Dordevel.UI;
using UnityEngine.UI;
using UnityEngine.Events;

public class FuelInfoWindow : AbstractPopup
{
    public Image CurrentFill;
    public Image NextFill;
    public Text TimerText;
    public Text FreeFuelCount;
    public Text FullTankPrice;
    public AnimatedButton AdButton;
    public AnimatedButton CrystalButton;

    public Text NextIn;
    public GameObject NextInField;

    public Animator Window;
    public Animator FullWindow;

    /// <summary>
    /// Handle of the running countdown coroutine, or null when none runs, so Show can stop an
    /// earlier one before starting another.
    /// </summary>
    private Coroutine _timerUpdate;
    public override void Init()
    {
        base.Init();
    }

    /// <summary>
    /// Redraws from the current fuel: with 7 fuel CurrentFill is 7/12, NextFill previews the next
    /// unit at 8/12, and the full-tank price reads 5; at 12 or more the preview, crystal button and
    /// next-in field are switched off.
    /// </summary>
    void Refresh()
    {
        // Fuel is read as a float and truncated to whole units.
        int currentFuel = (int)PlayerInfo.Get(PlayerInfo.Param.Fuel);

        this.CurrentFill.fillAmount = currentFuel / 12f;
        NextIn.text = Localizator.s(key: "1in");

        if (currentFuel < 12f)
        {
            NextFill.gameObject.SetActive(true);
            NextFill.fillAmount = (currentFuel + 1) / 12f;
            CrystalButton.interactable = true;
            NextInField.SetActive(true);
        }
        else
        {
            NextFill.gameObject.SetActive(false);
            CrystalButton.interactable = false;
            NextInField.SetActive(false);
        }
        // The displayed bonus is fixed at 4, the same amount ShowAd grants.
        float bonus = 4f;
        FreeFuelCount.text = "+" + bonus.ToString("F0");
        FullTankPrice.text = (12f - currentFuel).ToString("F0");
    }
    public override void Show(object[] args = null)
    {
        Refresh();
        // Added on every Show; Hide and OnDestroy remove it.
        PlayerInfo.OnParamChanged.AddListener(FuelFillChange);
        BasePopup basePopup = GetComponent<BasePopup>();

        // Non-premium players below a full tank get the refill window, everyone else the full-tank
        // layout, and the base popup is pointed at whichever animator is active so its show
        // animation plays on the visible one.
        if (!StaticData.IsPremium && (int)PlayerInfo.Get(PlayerInfo.Param.Fuel) < 12)
        {
            Window.gameObject.SetActive(true);
            FullWindow.gameObject.SetActive(false);
            if (basePopup != null)
            {
                basePopup.MainShowAnimator = Window;
            }
        }
        else
        {
            Window.gameObject.SetActive(false);
            FullWindow.gameObject.SetActive(true);
            if (basePopup != null)
            {
                basePopup.MainShowAnimator = FullWindow;
            }
        }
        base.Show(args);

        // Stops a countdown left from an earlier Show so only one coroutine writes the timer text.
        if (_timerUpdate != null)
        {
            StopCoroutine(_timerUpdate);
        }
        _timerUpdate = StartCoroutine(TimerUpdate());
        Amplitude.Instance.logEvent("ad_request", new Dictionary<string, object>() { {"type","free_fuel_timer" }, { "bonus", 4f },{ "remain",PlayerInfo.Get(PlayerInfo.Param.Fuel) } });
    }
    /// <summary>
    /// Only fuel changes redraw the gauge; other player parameters are ignored.
    /// </summary>
    void FuelFillChange(PlayerInfo.Param param, float value)
    {
        if (param == PlayerInfo.Param.Fuel)
        {
            Refresh();
        }
    }
    public void Close()
    {
        OnBackPressed();
    }
    public override void Hide(System.Action onHideCallback)
    {
        base.Hide(onHideCallback);
        PlayerInfo.OnParamChanged.RemoveListener(FuelFillChange);
        if (_timerUpdate != null)
        {
            StopCoroutine(_timerUpdate);
            _timerUpdate = null;
        }
    }
    void OnDestroy()
    {
        PlayerInfo.OnParamChanged.RemoveListener(FuelFillChange);
    }
    /// <summary>
    /// Runs until Show or Hide stops it; WaitForSecondsRealtime keeps it ticking while
    /// Time.timeScale is zero. 125 seconds left shows as 02:05.
    /// </summary>
    private IEnumerator TimerUpdate()
    {
        WaitForSecondsRealtime delay = new WaitForSecondsRealtime(0.1f);
        while (true)
        {
            int timeLast = FuelController.SecondsToNextFuel();
            TimerText.text = (timeLast / 60).ToString("00") + ":" + (timeLast % 60).ToString("00");
            yield return delay;
        }
    }
    public void ShowAd()
    {
        // A tap while a rewarded video is already playing is ignored, so a second video cannot
        // start.
        if (Dordevel.DordevelLocator.getPlugin().IsRewardedVideoShowing) return;

        Amplitude.Instance.logEvent("ad_show", new Dictionary<string, object>() { { "type", "free_fuel_timer" }, { "bonus", 4f }, { "remain", PlayerInfo.Get(PlayerInfo.Param.Fuel) } });
        if (Dordevel.DordevelLocator.getPlugin().IsRewardedVideoLoaded)
        {
            // The reward callback adds 4 fuel and closes the popup; the wrapper's
            // SetAdsRewardShowed method is what the ad plugin receives as its callback.
            Dordevel.DordevelLocator.getPlugin()
                .ShowRewardedVideoAd(AdsRewardCrutch.CreateAdsRewardCrutch(() =>
                {
                    FuelController.AddFuel(4);
                    Close();
                }).SetAdsRewardShowed);
        }
        else
        {
            PopupWindow.Show(Localizator.s("video_ad"), Localizator.s("video_ad_not_ready"));
        }
    }
    public void BuyFuel()
    {
        int currentFuel = (int)PlayerInfo.Get(PlayerInfo.Param.Fuel);
        // One premium unit per missing fuel: at 9 fuel the tank costs 3.
        int price = (int)(12f - currentFuel);

        if (PlayerInfo.Check(PlayerInfo.Param.PremiumMoney, price))
        {
            PlayerInfo.Add(PlayerInfo.Param.PremiumMoney, -price);
            FuelController.AddFuel(12);
            Close();
            // Logged after the deduction, so remain is the balance left after paying.
            Amplitude.Instance.logEvent("spend_crystals", new Dictionary<string, object>() { {"type","refuel"},{ "value",price },{ "remain",PlayerInfo.Get(PlayerInfo.Param.PremiumMoney) } });

        }
        else
        {
            PopupWindow.Show(title:Localizator.s("no_gold"), body:Localizator.s("no_gold_message"));
        }
    }
}

/*
 * Shows the player's name, premium status with the time left, and an online indicator. Update
 * redraws the premium status once per second of unscaled time. Refresh(bool) swaps the crown and
 * colors only when the premium state actually changes, which premiumActive tracks. The online dot
 * is set in Awake and then follows DataBasePing check events until the object is destroyed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class HungarTopBarNameField : MonoBehaviour
{
    [SerializeField]
    private NameTextField name;
    [SerializeField]
    private GameObject crown;
    [SerializeField]
    private Text premiumStatusText;
    [SerializeField]
    private Color nameNormalColor;
    [SerializeField]
    private Color statusNormalColor;
    [SerializeField]
    private Color premiumColor;
    [SerializeField]
    private GameObject shopButton;
    [SerializeField]
    private Color onlineStatusColor;
    [SerializeField]
    private Color offlineStatusColor;
    [SerializeField]
    private Image onlineStatus;

    /// <summary>
    /// Whether premium styling is applied, so the styling is changed only on a real switch.
    /// </summary>
    private bool premiumActive;
    private float refreshTimer;

    public void Refresh()
    {
        name.text = StaticData.PlayerParams.Name;
        RefreshTime();
    }

    private void Refresh(bool active)
    {
        if (active)
        {
            if (!premiumActive)
            {
                crown.SetActive(true);
                name.TextComponent.color = premiumColor;
                premiumStatusText.color = premiumColor;
                premiumActive = true;
            }
        }
        else
        {
            if (premiumActive)
            {
                crown.SetActive(false);
                name.TextComponent.color = nameNormalColor;
                premiumStatusText.color = statusNormalColor;
                premiumActive = false;
            }
        }
    }

    private void RefreshTime()
    {
        TimeSpan premiumTimeLeft = StaticData.PremiumTime;
        string status;
        if (premiumTimeLeft.TotalSeconds > 0)
        {
            if (!premiumActive)
                Refresh(true);
            status = Localizator.s("premium") + " ";
            // From one day up, the shown count is rounded up (1.2 days shows "2 days", exactly 1.0
            // shows "1 day"); from one hour up it is H:MM, so 2 h 5 m shows "2:05"; below an hour
            // it is M:SS.
            if (premiumTimeLeft.TotalDays >= 1)
            {
                int days = (int)Math.Ceiling(premiumTimeLeft.TotalDays);
                status += days + " ";
                if (days == 1)
                    status += Localizator.s("day");
                else
                    status += Localizator.s("days");
            }
            else if (premiumTimeLeft.TotalHours >= 1)
                status += premiumTimeLeft.Hours.ToString() + ':' + premiumTimeLeft.Minutes.ToString("00");
            else
                status += premiumTimeLeft.Minutes.ToString() + ':' + premiumTimeLeft.Seconds.ToString("00");
        }
        else
        {
            if (premiumActive)
                Refresh(false);
            status = Localizator.s("premium_not_active");
        }
        premiumStatusText.text = status;
    }

    private void Update()
    {
        // Unscaled time keeps the status ticking when timeScale is 0; resetting to 0 drops the
        // leftover fraction of a second.
        refreshTimer += Time.unscaledDeltaTime;
        if (refreshTimer >= 1)
        {
            RefreshTime();
            refreshTimer = 0;
        }
    }

    private void CheckOnlineStatus(bool status)
    {
        onlineStatus.color = status ? onlineStatusColor : offlineStatusColor;
    }

    private void OnDestroy()
    {
        DataBasePing.OnCheck.RemoveListener(CheckOnlineStatus);
    }

    private void Awake()
    {
        // The indicator is set from the current state before the listener is added, so it is
        // correct before the first check event.
        CheckOnlineStatus(DataBasePing.IsOnline);
        DataBasePing.OnCheck.AddListener(CheckOnlineStatus);
    }
}

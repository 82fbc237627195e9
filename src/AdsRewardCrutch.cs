/*
 * Runs a reward callback once, after SetAdsRewardShowed is called while the app has focus; if
 * focus is missing then, OnApplicationFocus runs it when focus returns.
 */
using UnityEngine;
using System;

public class AdsRewardCrutch : MonoBehaviour
{
    protected System.Action successCallBack;

    bool actionCompleted;
    bool resultGained;

    public static AdsRewardCrutch CreateAdsRewardCrutch(System.Action successCallBack)
    {
        var go = new GameObject("AdsRewardCrutch");
        var adsRewardCrutch = go.AddComponent<AdsRewardCrutch>();
        adsRewardCrutch.successCallBack = successCallBack;
        adsRewardCrutch.actionCompleted = false;
        adsRewardCrutch.resultGained = false;
        return adsRewardCrutch;
    }

    public void SetAdsRewardShowed()
    {
        resultGained = true;
        if (Application.isFocused)
            Action();
    }

    void OnApplicationFocus(bool focus)
    {
        if (focus && resultGained)
            Action();
    }

    private void Action()
    {
        // Stops a second run when both paths reach here before Destroy takes effect at the end of
        // the frame.
        if (actionCompleted) return;
        actionCompleted = true;
        if (successCallBack != null)
            successCallBack();
        Destroy(gameObject);
    }
}

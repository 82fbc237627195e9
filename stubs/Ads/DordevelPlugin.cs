// Stand-in for the Dordevel ads plugin: a rewarded video is always loaded and showing one calls the success callback at once; interstitials and banners do nothing.
using System;
using UnityEngine;

namespace Dordevel
{
    public class DordevelPlugin : MonoBehaviour
    {
        public bool IsRewardedVideoShowing { get; private set; }
        public bool IsRewardedVideoLoaded => true;
        public void Init() => DontDestroyOnLoad(gameObject);
        public void HideBanner() { }
        public void ShowInterstitial() => Debug.Log("Ads: interstitial");
        public void ShowRewardedVideoAd(Action onSuccess) => ShowRewardedVideoAd(onSuccess, null);
        public void ShowRewardedVideoAd(Action onSuccess, Action onClosed)
        {
            Debug.Log("Ads: rewarded video watched");
            onSuccess?.Invoke();
            onClosed?.Invoke();
        }
    }

    public static class DordevelLocator
    {
        public static DordevelPlugin getPlugin() => UnityEngine.Object.FindObjectOfType<DordevelPlugin>();
    }
}

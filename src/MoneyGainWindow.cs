/*
 * Opens the window with "+startValue", counts up to the value in one second and then hides, sends
 * a coin to the indicator and runs the callback.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>Shows a gain of money or gold: the amount counts up, and the indicator is refreshed at the end.</summary>
public class MoneyGainWindow : StaticWindow<MoneyGainWindow>
{
    public Text Count;
    public Image Icon;

    public static void ShowStatic(PlayerInfo.Param param, int value, Action onEnd, HungarUpperIndicator indicator, int startValue, Sprite icon = null)
    {
        var window = Instance;
        // A given icon comes first, then the param's icon, and null when the param has none.
        window.Icon.sprite = icon != null ? icon : (PlayerInfo.ParamIcon.ContainsKey(param) ? PlayerInfo.ParamIcon[param] : null);
        window.Count.text = "+" + startValue;
        window.Open();
        // SetUpdate(true) keeps the count running while time scale is 0. The value is cut to an
        // int, so going from 0 to 500 shows "+0" through "+500".
        DOVirtual.Float(startValue, value, 1f, v => window.Count.text = "+" + ((int)v).ToString()).SetUpdate(true).OnComplete(() =>
        {
            window.Hide();
            if (indicator != null) MoneyMoveToAnimation.MoveToStatic(param, window.Icon.transform.position, indicator.transform.position, null);
            // This runs as soon as the coin starts, not when it lands.
            if (onEnd != null) onEnd();
        });
    }
}

/*
 * Places the one coin at a screen point and moves it to another in 0.6 seconds, then hides it and
 * runs the callback.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>A coin that flies from one point of the screen to another.</summary>
public class MoneyMoveToAnimation : StaticWindow<MoneyMoveToAnimation>
{
    public Image Icon;

    public static void MoveToStatic(PlayerInfo.Param param, Vector3 from, Vector3 to, Action onEnd)
    {
        var coin = Instance;
        // The icon is null for a param that has no icon loaded.
        coin.Icon.sprite = PlayerInfo.ParamIcon.ContainsKey(param) ? PlayerInfo.ParamIcon[param] : null;
        coin.transform.position = from;
        coin.Open();
        // SetUpdate(true) lets the move run while time scale is 0.
        coin.transform.DOMove(to, 0.6f).SetUpdate(true).OnComplete(() =>
        {
            coin.Hide();
            if (onEnd != null) onEnd();
        });
    }
}

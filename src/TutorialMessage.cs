/*
 * A tutorial message that sets its texts and, with a positive hide time, starts an unscaled timer
 * that hides it. Hiding stops that timer and is ignored when the message is not active.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>A tutorial message: a text and a second line, hidden by a tap (Hide) or after its timer.</summary>
public class TutorialMessage : ElementAnimator
{
    public Text Message;
    public Text SecondText;

    public Action OnStartShow;
    public Action OnStartHide;

    private Timer hideTimer;

    public override void Show()
    {
        if (OnStartShow != null) OnStartShow();
        base.Show();
    }

    public void Show(string text)
    {
        // With no hide time, it stays until Hide is called.
        Show(text, string.Empty, 0);
    }

    public void Show(string text, string secondText, float hideTime)
    {
        Message.text = text;
        SecondText.text = secondText;
        // Any earlier timer is stopped so that it cannot hide this newer message.
        Timer.Stop(hideTimer);
        // The timer is unscaled, so it runs out even while the game is paused.
        hideTimer = hideTime > 0 ? Timer.StartTimer(hideTime, Hide, true) : null;
        Show();
    }

    public override void Hide()
    {
        if (!_active) return;
        Timer.Stop(hideTimer);
        if (OnStartHide != null) OnStartHide();
        base.Hide(null);
    }
}

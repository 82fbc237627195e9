using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>Shows the tank that the player gets, with its name.</summary>
public class TutorialGetTank : ElementAnimator
{
    public Image Icon;
    public Text Name;
    public Action OnStartHide;

    public void Show(Sprite icon, string name)
    {
        Icon.sprite = icon;
        Name.text = name;
        Show();
    }

    /// <summary>The tap that closes it.</summary>
    public void Close()
    {
        if (OnStartHide != null) OnStartHide();
        Hide();
    }
}

using UnityEngine;
using System;

/// <summary>A popup's animator; it also runs the Show and Hide states of the popup's Animator.</summary>
public class BasePopup : ElementAnimator
{
    public Animator MainShowAnimator;

    public override void Show()
    {
        base.Show();
        if (MainShowAnimator != null) MainShowAnimator.Play("Show");
    }

    public override void Hide(Action onHide)
    {
        if (MainShowAnimator != null) MainShowAnimator.Play("Hide");
        base.Hide(onHide);
    }
}

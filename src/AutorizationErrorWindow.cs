/*
 * A two-choice dialog: Show stores two callbacks and opens it, and each button handler closes it
 * and runs its callback. With an IElementAnimator, the callback goes to the animator's OnHide and
 * the animator hides. Otherwise the object is deactivated and the callback runs at once.
 */
using System;
using UnityEngine;

public class AutorizationErrorWindow : MonoBehaviour
{
    private System.Action onAgree;
    private System.Action onDisagree;

    private IElementAnimator animator;

    public void Init()
    {
        animator = GetComponent<IElementAnimator>();

        if (animator != null)
        {
            animator.Init();
            animator.InstantHide();
        }
    }

    public void Show(System.Action onAgree, System.Action onDisagree)
    {
        this.onAgree = onAgree;
        this.onDisagree = onDisagree;

        if (animator != null)
            animator.Show();
        else
            gameObject.SetActive(true);
    }

    public void Autorization()
    {
        Hide(onAgree);
    }

    public void Continue()
    {
        Hide(onDisagree);
    }

    private void Hide(System.Action onHide)
    {
        if (animator != null)
        {
            animator.OnHide = onHide;
            animator.Hide();
        }
        else
        {
            gameObject.SetActive(false);

            if (onHide != null)
                onHide();
        }

    }

}

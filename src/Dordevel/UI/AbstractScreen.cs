/*
 * Base for the screens, panels and popups that ScreenController manages. Init picks up an optional
 * IElementAnimator on the same object. Each show or hide then sets IsShown and either hands the
 * work to that animator or switches the object on or off directly.
 */
using System;
using UnityEngine;

namespace Dordevel.UI
{
    /// <summary>A screen: Show and Hide run the IElementAnimator of its object when it has one.</summary>
    public class AbstractScreen : MonoBehaviour, IScreen
    {
        protected IElementAnimator animator;

        public bool IsShown { get; private set; }

        public virtual void Init()
        {
            animator = GetComponent<IElementAnimator>();
            if (animator != null) animator.Init();
        }

        void IScreen.Show()
        {
            Show(null);
        }

        public virtual void Show(object[] args = null)
        {
            IsShown = true;
            // The object is activated before the animator runs, so its tween can play on an active
            // object.
            gameObject.SetActive(true);
            if (animator != null) animator.Show();
        }

        public virtual void Hide(Action onHideCallback)
        {
            IsShown = false;
            if (animator != null)
            {
                // With an animator, deactivating the object and calling the callback are left to
                // the end of its hide. Without one, both happen at once below.
                animator.Hide(onHideCallback);
                return;
            }
            gameObject.SetActive(false);
            if (onHideCallback != null) onHideCallback();
        }

        public virtual void InstantHide()
        {
            IsShown = false;
            if (animator != null) animator.InstantHide();
            // The object is deactivated even after the animator's instant hide, so it ends up off
            // either way.
            gameObject.SetActive(false);
        }

        public virtual void InstantShow()
        {
            IsShown = true;
            gameObject.SetActive(true);
            if (animator != null) animator.InstantShow();
        }

        /// <summary>The screen comes back after the one shown over it is closed.</summary>
        public virtual void Return()
        {
            // By default it shows the screen again with no arguments; subclasses may restore more.
            Show(null);
        }

        public virtual void OnBackPressed()
        {
            ScreenController.GoBack();
        }
    }
}

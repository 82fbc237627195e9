/*
 * Single warning window reached through static methods. CheckInstance reuses the registered
 * instance, either a scene object registered in Awake or one instantiated from the Resources
 * prefab under FightUI.MainTransform. Show sets the text, fades the window in and pulses the
 * header, and can close after a delay or run a minutes:seconds countdown. ShowWindow and Hide kill
 * all three tweens before starting new ones, so the most recent call decides the state.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace FightUI
{
    public class WarningMessage : MonoBehaviour
    {
        [SerializeField] private CanvasGroup window;
        [SerializeField] private CanvasGroup warningHead;
        [SerializeField] private Text message;

        private Tween headWaveTween;
        private Tween showTween;
        private Tween closeTween;

        /// <summary>
        /// Cleared in OnDestroy, so the next static call loads the prefab again.
        /// </summary>
        private static WarningMessage instance;

        private static void CheckInstance()
        {
            if (instance != null)
            {
                return;
            }

            var messageObject = Instantiate(Resources.Load<GameObject>("Prefab/Game/FightUI/WarningMessage"));
            messageObject.transform.parent = FightUI.MainTransform;
            if (instance == null)
            {
                instance = messageObject.GetComponent<WarningMessage>();
                // Hide starts a fade-out, so the new window begins hidden until Show is called.
                instance.Hide();
            }
        }

        void Awake()
        {
            // Only the first WarningMessage to wake registers itself; later ones are never reached
            // through the static methods.
            if (instance == null)
            {
                instance = this;
                Hide();
            }
        }

        void OnDestroy()
        {
            if (headWaveTween != null)
            {
                headWaveTween.Kill();
            }
            instance = null;
        }

        public static void ShowStatic(string message, float time = 0f)
        {
            CheckInstance();
            instance.Show(message, time);
        }

        public static void ShowStatic(string message, float timer, Action onTimerEnd)
        {
            CheckInstance();
            instance.Show(message, timer, onTimerEnd);
        }

        public static void HideStatic()
        {
            CheckInstance();
            instance.Hide();
        }

        public void Show(string message, float time = 0f)
        {
            this.message.text = message;
            ShowWindow();
            if (time > 0f)
            {
                // With time 0 or less, the window stays up until Hide is called.
                closeTween = DOVirtual.DelayedCall(time, Hide);
            }
        }

        public void Show(string message, float timer, Action onTimerEnd)
        {
            // Minutes, then seconds padded to two digits; for example, 125.4 seconds shows "2:05".
            this.message.text = message + "\n" + Mathf.Floor(timer / 60f).ToString("##0") + ":" + Mathf.Floor(timer % 60f).ToString("#00");
            ShowWindow();
            
            // Tweens the value from timer down to 0 over timer seconds, rewriting the text on each
            // update. On completion it calls onTimerEnd, if one was given, and then hides the
            // window.
            closeTween = DOTween.To(() => timer, x =>
            {
                this.message.text = message + "\n" + Mathf.Floor(x / 60f).ToString("##0") + ":" + Mathf.Floor(x % 60f).ToString("#00");
            }, 0f, timer).OnComplete(() =>
            {
                if (onTimerEnd != null)
                {
                    onTimerEnd();
                }
                Hide();
            });
        }

        private void ShowWindow()
        {
            if (headWaveTween != null)
            {
                headWaveTween.Kill();
            }

            if (showTween != null)
            {
                showTween.Kill();
            }

            if (closeTween != null)
            {
                closeTween.Kill();
            }
            // The window restarts from transparent on every Show, and the header from full
            // opacity.
            window.alpha = 0;
            warningHead.alpha = 1;
            gameObject.SetActive(true);
            showTween = window.DOFade(1, 0.2f);
            // Loops forever between alpha 1 and 0.5, 2s each way, until Hide or the next Show
            // kills it.
            headWaveTween = warningHead.DOFade(0.5f, 2f).SetLoops(-1, LoopType.Yoyo);
        }

        public void Hide()
        {
            if (headWaveTween != null)
            {
                headWaveTween.Kill();
            }

            if (showTween != null)
            {
                showTween.Kill();
            }

            if (closeTween != null)
            {
                closeTween.Kill();
            }
            // The fade-out uses unscaled time, and the object is deactivated only after it
            // finishes.
            showTween =
                window.DOFade(0, 0.2f).SetUpdate(true).OnComplete(() => gameObject.SetActive(false));
        }
    }
}

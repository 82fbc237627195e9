/*
 * Shows a fading warning window with a pulsing header that closes after a delay, at the end of a
 * countdown, or when Hide is called. Each show kills the earlier tweens, so a new call can overlap
 * an old one.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class WarningMessage : MonoBehaviour
{
	public CanvasGroup Window;
	
	public CanvasGroup WarningHead;

	public Text Message;
	
	Tween _headWaveTween, _showTween, _closeTween;
	
	public void Show(string message, float time = 0f)
	{
		Message.text = message;
		ShowWindow();
		
		if (time > 0f)
		{
			_closeTween = DOVirtual.DelayedCall(time, Hide);
		}
	}

	public void Show(string message, float timer, System.Action onTimerEnd)
	{
		// Formats seconds as minutes:seconds, so 125 gives 2:05.
		Message.text = message + "\n" + ((int)(timer/60)).ToString("##0") + ":" + ((int)(timer%60)).ToString("#00");
		
		ShowWindow();
		
		_closeTween = DOTween.To(() => timer, x =>
		{
			Message.text = message + "\n" + ((int)(x/60)).ToString("##0") + ":" + ((int)(x%60)).ToString("#00");
		}, 0f, timer).OnComplete(() =>
		{
			if (onTimerEnd != null)
			{
				onTimerEnd();
			}
			Hide();
		});
	}

	void ShowWindow()
	{
		if (_headWaveTween != null)
		{
			_headWaveTween.Kill();
		}
		if (_showTween != null)
		{
			_showTween.Kill();
		}
		if (_closeTween != null)
		{
			_closeTween.Kill();
		}
		
		Window.alpha = 0f;
		WarningHead.alpha = 1f;
		gameObject.SetActive(true);
		
		_showTween = Window.DOFade(1f, 0.2f);
		_headWaveTween = WarningHead.DOFade(0.5f, 2f).SetLoops(-1, LoopType.Yoyo);
	}
	
	public void Hide()
	{
		if (_headWaveTween != null)
		{
			_headWaveTween.Kill();
		}
		if (_showTween != null)
		{
			_showTween.Kill();
		}
		if (_closeTween != null)
		{
			// Killing the pending close here also means a countdown's onTimerEnd will not fire
			// after an early Hide.
			_closeTween.Kill();
		}
		
		// SetUpdate(true) lets the fade finish even when Time.timeScale is zero.
		_showTween = Window.DOFade(0f, 0.2f).SetUpdate(true).OnComplete(() =>
		{
			gameObject.SetActive(false);
		});
	}
}

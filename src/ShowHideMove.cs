/*
 * Animates a UI element between its starting local position and a position one size-delta away, or
 * fades its CanvasGroup for Alpha. Init must run first, since it records both positions. Each Show
 * or Hide kills the running tween before starting a new one. Hide and InstantHide deactivate the
 * object, and Show reactivates it first.
 */
using System;
using DG.Tweening;
using UnityEngine;

/// <summary>Slides its object off the screen to one side (or fades it, for Alpha) and back.</summary>
public class ShowHideMove : MonoBehaviour
{
    public HideSideType ShowHideType = HideSideType.Left;
    public float ShowTime = 0.3f;

    protected Vector3 _showPosition;
    protected Vector3 _hidePosition;

    private Tween tween;
    private CanvasGroup group;

    public Action OnShow;
    public Action OnHide;

    public bool isActive { get; private set; }

    public virtual void Init()
    {
        group = GetComponent<CanvasGroup>();
        _showPosition = transform.localPosition;
        // The offset is the rect's full width or height; for example, Left with a width of 300 at
        // x = 0 hides at x = -300.
        var size = ((RectTransform)transform).sizeDelta;
        switch (ShowHideType)
        {
            case HideSideType.Left: _hidePosition = _showPosition + new Vector3(-size.x, 0); break;
            case HideSideType.Right: _hidePosition = _showPosition + new Vector3(size.x, 0); break;
            case HideSideType.Top: _hidePosition = _showPosition + new Vector3(0, size.y); break;
            case HideSideType.Bottom: _hidePosition = _showPosition + new Vector3(0, -size.y); break;
            // Alpha and any other side keep the hide position equal to the show position, so only
            // a fade or nothing moves.
            default: _hidePosition = _showPosition; break;
        }
    }

    public void SetShowTime(float time)
    {
        ShowTime = time;
    }

    public void Show()
    {
        // Killing the old tween stops a pending Hide completion from deactivating the object that
        // is now being shown.
        if (tween != null) tween.Kill();
        isActive = true;
        gameObject.SetActive(true);
        // SetUpdate(true) runs the tween independently of Time.timeScale, so it still plays while
        // the game is paused.
        tween = (ShowHideType == HideSideType.Alpha && group != null ? group.DOFade(1, ShowTime) : transform.DOLocalMove(_showPosition, ShowTime))
            .SetUpdate(true).OnComplete(() => { if (OnShow != null) OnShow(); });
    }

    public void Hide()
    {
        if (tween != null) tween.Kill();
        isActive = false;
        tween = (ShowHideType == HideSideType.Alpha && group != null ? group.DOFade(0, ShowTime) : transform.DOLocalMove(_hidePosition, ShowTime))
            .SetUpdate(true).OnComplete(() =>
            {
                // The object is deactivated only when the tween completes, so it stays visible
                // while it slides or fades out.
                gameObject.SetActive(false);
                if (OnHide != null) OnHide();
            });
    }

    public void InstantHide()
    {
        if (tween != null) tween.Kill();
        isActive = false;
        // Jumps straight to the hidden state without a tween and without calling OnHide.
        transform.localPosition = _hidePosition;
        if (group != null && ShowHideType == HideSideType.Alpha) group.alpha = 0;
        gameObject.SetActive(false);
    }
}

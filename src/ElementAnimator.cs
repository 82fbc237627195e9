/*
 * Declares the animator contract that screens use, and a DOTween implementation of it. Show and
 * Hide build a sequence that moves the object to its show or hide local position over ShowTime
 * and, when a CanvasGroup is present, fades it at the same time. The sequence runs on unscaled
 * time. The instant variants set the end state at once. Every call first kills the running
 * sequence, so the latest call decides the final state.
 */
using System;
using DG.Tweening;
using UnityEngine;

public interface IElementAnimator
{
    Action OnShow { get; set; }
    Action OnHide { get; set; }
    void Init();
    void Init(bool active);
    void Show();
    void Hide();
    void Hide(Action onHide);
    void InstantShow();
    void InstantHide();
    void SetShowHidePosition(Vector3 show, Vector3 hide);
}

/// <summary>
/// Shows and hides its object: it fades the object's CanvasGroup and moves it between its hide and show
/// positions over ShowTime, on unscaled time. The object is inactive while hidden. OnShow and OnHide run when
/// an animated show or hide ends.
/// </summary>
public class ElementAnimator : MonoBehaviour, IElementAnimator
{
    /// <summary>
    /// Seconds, used for both the move and the fade.
    /// </summary>
    public float ShowTime = 0.3f;

    protected bool _active;

    private bool initialized;
    /// <summary>
    /// Set by SetShowHidePosition so that Prepare does not overwrite positions given earlier.
    /// </summary>
    private bool positionsSet;
    private Vector3 showPosition, hidePosition;
    private CanvasGroup group;
    private Sequence sequence;

    public Action OnShow { get; set; }
    public Action OnHide { get; set; }

    public bool isActive
    {
        get { return _active; }
    }

    public virtual void Init()
    {
        Prepare();
    }

    private void Prepare()
    {
        if (initialized) return;
        initialized = true;
        group = GetComponent<CanvasGroup>();
        // By default both positions are the starting local position, so only the fade is visible.
        if (!positionsSet) showPosition = hidePosition = transform.localPosition;
    }

    public void Init(bool active)
    {
        Init();
        if (active) InstantShow();
        else InstantHide();
    }

    public void SetShowHidePosition(Vector3 show, Vector3 hide)
    {
        showPosition = show;
        hidePosition = hide;
        positionsSet = true;
    }

    public virtual void Show()
    {
        Prepare();
        // A killed sequence never reaches OnComplete. A hide cut short by Show therefore neither
        // deactivates the object nor runs its callbacks.
        if (sequence != null) sequence.Kill();
        _active = true;
        gameObject.SetActive(true);
        // SetUpdate(true) makes the tween ignore Time.timeScale, so it still plays while the game
        // is paused.
        sequence = DOTween.Sequence().SetUpdate(true);
        sequence.Append(transform.DOLocalMove(showPosition, ShowTime));
        if (group != null) sequence.Join(group.DOFade(1, ShowTime));
        sequence.OnComplete(() =>
        {
            if (OnShow != null) OnShow();
        });
    }

    public virtual void Hide()
    {
        Hide(null);
    }

    public virtual void Hide(Action onHide)
    {
        Prepare();
        if (sequence != null) sequence.Kill();
        _active = false;
        sequence = DOTween.Sequence().SetUpdate(true);
        sequence.Append(transform.DOLocalMove(hidePosition, ShowTime));
        if (group != null) sequence.Join(group.DOFade(0, ShowTime));
        sequence.OnComplete(() =>
        {
            // The object is deactivated only when the hide finishes, before OnHide and then the
            // caller's onHide run.
            gameObject.SetActive(false);
            if (OnHide != null) OnHide();
            if (onHide != null) onHide();
        });
    }

    public virtual void InstantShow()
    {
        Prepare();
        if (sequence != null) sequence.Kill();
        _active = true;
        // The instant variants do not call OnShow or OnHide.
        transform.localPosition = showPosition;
        if (group != null) group.alpha = 1;
        gameObject.SetActive(true);
    }

    public virtual void InstantHide()
    {
        Prepare();
        if (sequence != null) sequence.Kill();
        _active = false;
        transform.localPosition = hidePosition;
        if (group != null) group.alpha = 0;
        gameObject.SetActive(false);
    }
}

public enum HideSideType { Left, Right, Top, Bottom, Alpha }

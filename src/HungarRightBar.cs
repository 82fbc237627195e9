/*
 * Right menu bar that slides between three positions: hidden, shown, and pushed aside to show the
 * chat panel. Init stores all three at the bar's current y: shown at x 0, hidden shifted right by
 * the bar's width and chat shifted left by the chat's width. Before each animation the animator's
 * show/hide target pair is set again; ShowChat uses Chat as "show" and Show as "hide".
 * ShowHideChat toggles between Show and Chat and does nothing while the bar is hidden.
 */
using System.Collections.Generic;
using UnityEngine;
using Dordevel;

public class HungarRightBar : MonoBehaviour
{
    [SerializeField]
    private HungarChat chatWindow;

    private IElementAnimator animator;
    private StateType currentState;
    /// <summary>
    /// Anchored target positions by state, built once in Init.
    /// </summary>
    private Dictionary<StateType, Vector3> showPosition;
    private bool initialized;

    public void Init()
    {
        if (initialized)
            return;
        animator = GetComponent<IElementAnimator>();
        if (animator != null)
            animator.Init(false);
        var rectTransform = GetComponent<RectTransform>();
        showPosition = new Dictionary<StateType, Vector3>();
        // With a bar width of 200 and a chat width of 400, the targets are x 0 for Show, 200 for
        // Hide and -400 for Chat.
        showPosition.Add(StateType.Show, new Vector3(0, rectTransform.anchoredPosition.y));
        showPosition.Add(StateType.Hide, new Vector3(rectTransform.sizeDelta.x, rectTransform.anchoredPosition.y));
        var chatTransform = chatWindow.GetComponent<RectTransform>();
        showPosition.Add(StateType.Chat, new Vector3(-chatTransform.sizeDelta.x, rectTransform.anchoredPosition.y));
        animator.SetShowHidePosition(showPosition[StateType.Show], showPosition[StateType.Hide]);
        initialized = true;
    }

    public void Show()
    {
        Init();
        currentState = StateType.Show;
        animator.SetShowHidePosition(showPosition[StateType.Show], showPosition[StateType.Hide]);
        // The chat is switched off only after the slide ends, so it stays visible during the move;
        // the callback clears itself so it fires once.
        animator.OnShow = () =>
        {
            chatWindow.gameObject.SetActive(false);
            animator.OnShow = null;
        };
        animator.Show();
    }

    public void Hide()
    {
        Init();
        currentState = StateType.Hide;
        animator.SetShowHidePosition(showPosition[StateType.Show], showPosition[StateType.Hide]);
        // As with Show, the chat is switched off only after the hide animation ends, and the
        // callback runs once.
        animator.OnHide = () =>
        {
            chatWindow.gameObject.SetActive(false);
            animator.OnHide = null;
        };
        animator.Hide();
    }

    public void InstantShow()
    {
        Init();
        currentState = StateType.Show;
        animator.SetShowHidePosition(showPosition[StateType.Show], showPosition[StateType.Hide]);
        // Instant moves switch the chat off at once and drop any callback left by an earlier
        // animated move.
        chatWindow.gameObject.SetActive(false);
        animator.OnShow = null;
        animator.InstantShow();
    }

    public void InstantHide()
    {
        Init();
        currentState = StateType.Hide;
        animator.SetShowHidePosition(showPosition[StateType.Show], showPosition[StateType.Hide]);
        chatWindow.gameObject.SetActive(false);
        animator.OnHide = null;
        animator.InstantHide();
    }

    public void ShowHideChat()
    {
        if (currentState == StateType.Show)
            ShowChat();
        else if (currentState == StateType.Chat)
            Show();
    }

    private void ShowChat()
    {
        currentState = StateType.Chat;
        // With this pair, "show" slides the bar from Show to Chat. The chat is switched on before
        // the slide, and clearing OnShow keeps a pending callback from switching it off again.
        animator.SetShowHidePosition(showPosition[StateType.Chat], showPosition[StateType.Show]);
        chatWindow.gameObject.SetActive(true);
        chatWindow.Show();
        animator.OnShow = null;
        animator.Show();
    }

    public void ShowClan()
    {
        Dordevel.UI.ScreenController.Show<ClanWindow>();
    }
    
    private enum StateType
    {
        Hide,
        Show,
        Chat
    }
}

/*
 * Makes a single message box from the prefab on first use and keeps it. Every Show overload ends
 * in the private Show, which fills in the texts and button count, keeps the callbacks, brings the
 * box to the front and shows it through its animator when it has one. The buttons call Ok and
 * Cancel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>The message box: a title, a text and one or two buttons. Its view is Resources/Prefab/Hungar/PopupWindow.</summary>
public class PopupWindow : MonoBehaviour
{
    /// <summary>
    /// The number is the button count; more than 1 shows the Cancel button.
    /// </summary>
    public enum ButtonType { Ok = 1, OkCancel = 2 }

    public Text Title;
    public Text Body;
    public Text OkText;
    public Text CancelText;
    public GameObject CancelButton;

    private Action onOk;
    private Action onCancel;
    private IElementAnimator animator;

    private static PopupWindow instance;

    public static bool IsShown
    {
        // False before the first Show, when no instance exists yet.
        get { return instance != null && instance.gameObject.activeSelf; }
    }

    public static string ShownTitle
    {
        get { return IsShown ? instance.Title.text : null; }
    }

    private static PopupWindow Instance
    {
        get
        {
            if (instance == null)
            {
                // Searches children including inactive ones, so the component is found even when
                // it starts inactive.
                instance = Instantiate(Resources.Load<GameObject>("Prefab/Hungar/PopupWindow")).GetComponentInChildren<PopupWindow>(true);
                instance.animator = instance.GetComponent<IElementAnimator>();
                // The animator, or SetActive when there is none, starts the box hidden until Show.
                if (instance.animator != null) instance.animator.Init(false);
                else instance.gameObject.SetActive(false);
            }
            return instance;
        }
    }

    public static void Show(string title, string body)
    {
        Show(title, body, 1);
    }

    public static void Show(string title, string body, ButtonType buttons)
    {
        Show(title, body, (int)buttons);
    }

    public static void Show(string title, string body, int buttons)
    {
        Show(title, body, buttons, null, null);
    }

    public static void Show(string title, string body, int buttons, Action onOk, Action onCancel)
    {
        // The OK text stays "OK", while the cancel text is localized and upper-cased.
        Show(title, body, "OK", Localizator.s("cancel").ToUpper(), buttons, onOk, onCancel);
    }

    public static void Show(string title, string body, string okText, string cancelText, int buttons, Action onOk)
    {
        Show(title, body, okText, cancelText, buttons, onOk, null);
    }

    private static void Show(string title, string body, string okText, string cancelText, int buttons, Action onOk, Action onCancel)
    {
        var window = Instance;
        window.Title.text = title;
        window.Body.text = body;
        window.OkText.text = okText;
        window.CancelText.text = cancelText;
        window.CancelButton.SetActive(buttons > 1);
        // Both callbacks are replaced on each Show, so a call without them clears the previous
        // ones.
        window.onOk = onOk;
        window.onCancel = onCancel;
        // The box becomes the last sibling, so it draws above its siblings.
        window.transform.SetAsLastSibling();
        if (window.animator != null) window.animator.Show();
        else window.gameObject.SetActive(true);
        Debug.Log("Popup: " + title + " - " + body);
    }

    public static void HideStatic()
    {
        // Does nothing before the first Show.
        if (instance == null) return;
        if (instance.animator != null) instance.animator.Hide(null);
        else instance.gameObject.SetActive(false);
    }

    /// <summary>The OK button: runs its action, or closes the window when it has none.</summary>
    public void Ok()
    {
        // With an action set, the box stays open unless that action closes it.
        if (onOk != null) onOk();
        else HideStatic();
    }

    public void Cancel()
    {
        // Hides before running the cancel action, so the action can open a new popup.
        HideStatic();
        if (onCancel != null) onCancel();
    }
}

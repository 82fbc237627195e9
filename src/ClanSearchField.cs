using UnityEngine;
using UnityEngine.UI;

/// <summary>The clan search box: OnTextUpdate gets the text whenever it changes.</summary>
public class ClanSearchField : MonoBehaviour
{
    public InputField Input;
    public Event<string> OnTextUpdate = new Event<string>();

    public string SearchPath
    {
        get { return Input.text; }
    }

    private void Awake()
    {
        Input.onValueChanged.AddListener(text => OnTextUpdate.Invoke(text));
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}

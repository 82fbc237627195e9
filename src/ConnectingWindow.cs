using UnityEngine.UI;

/// <summary>"Connecting..." over the screen while the game waits for the server.</summary>
public class ConnectingWindow : StaticWindow<ConnectingWindow>
{
    public Text Message;

    public static void Show(string message)
    {
        Instance.Message.text = message;
        Instance.Open();
    }

    public static void HideStatic()
    {
        if (instance != null) instance.Hide();
    }
}

/// <summary>Blocks the screen for a few seconds while a request runs.</summary>
public class WaitPopup : StaticWindow<WaitPopup>
{
    public static void Show(float seconds)
    {
        Instance.Open();
        Timer.StartTimer(seconds, Instance.Hide, true);
    }
}

/*
 * Shows the settings window with its two toggles set from the saved values, and writes each later
 * change back to StaticData and saves it at once.
 */
using UnityEngine.UI;

/// <summary>The sound and music switches; they are saved in StaticData.</summary>
public class SettingsWindow : StaticWindow<SettingsWindow>
{
    public Toggle SoundToggle;
    public Toggle MusicToggle;

    public static void Show()
    {
        var window = Instance;
        // Listeners are removed before isOn is set, because setting isOn fires onValueChanged and
        // would save again; this also stops listeners piling up when Show is called repeatedly.
        window.SoundToggle.onValueChanged.RemoveAllListeners();
        window.MusicToggle.onValueChanged.RemoveAllListeners();
        window.SoundToggle.isOn = StaticData.Sound;
        window.MusicToggle.isOn = StaticData.Music;
        window.SoundToggle.onValueChanged.AddListener(window.SetSound);
        window.MusicToggle.onValueChanged.AddListener(window.SetMusic);
        window.Open();
    }

    public void SetSound(bool on)
    {
        StaticData.Sound = on;
        StaticData.Save();
    }

    public void SetMusic(bool on)
    {
        StaticData.Music = on;
        StaticData.Save();
    }

    public void Quality()
    {
        QualityWindow.Show();
    }
}

using System.Collections.Generic;
using UnityEngine;

/// <summary>Texts by key, read from Resources/Localization/&lt;language&gt;.txt (key TAB text a line); English when the language has no file. An unknown key gives the key itself.</summary>
public static class Localizator
{
    private static Dictionary<string, string> texts;

    public static SystemLanguage GetLanguage()
    {
        return Application.systemLanguage;
    }

    public static string s(string key)
    {
        if (texts == null) Load();
        if (key == null) return string.Empty;
        string text;
        return texts.TryGetValue(key, out text) ? text : key;
    }

    private static void Load()
    {
        texts = new Dictionary<string, string>();
        var asset = Resources.Load<TextAsset>("Localization/" + GetLanguage()) ?? Resources.Load<TextAsset>("Localization/English");
        if (asset == null) return;
        foreach (var line in asset.text.Split('\n'))
        {
            int tab = line.IndexOf('\t');
            if (tab <= 0) continue;
            texts[line.Substring(0, tab)] = line.Substring(tab + 1).TrimEnd('\r').Replace("\\n", "\n");
        }
    }
}

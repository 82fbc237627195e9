using UnityEngine;
using UnityEngine.UI;

/// <summary>The player's battle score at the top of the screen.</summary>
public class UpperIndicatorScore : MonoBehaviour
{
    public Text Score;

    public void Init()
    {
        Score.text = "0";
        if (DeathmatchStatistics.OnParamChanged != null)
            DeathmatchStatistics.OnParamChanged.AddListener((type, value) =>
            {
                if (type == DeathmatchStatistics.StatParamType.Score) Score.text = value.ToString("F0");
            });
    }
}

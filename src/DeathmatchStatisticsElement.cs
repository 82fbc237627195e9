/*
 * Fills one row of the statistics grid: place, name, score, kills, deaths, rank icon and country
 * flag, or a waiting placeholder. A default Color hides the team marker.
 */
using UnityEngine;
using UnityEngine.UI;

public class DeathmatchStatisticsElement : MonoBehaviour
{
    public Text Place;
    public Text Score;
    public Text Kills;
    public Text Deaths;
    public NameTextField Name;
    public Image TeamMarker;
    public Image RankIcon;
    public Image Flag;

    public void Show(int place, DeathmatchStatistics.StatParams stat, Color teamFlag)
    {
        Place.text = place.ToString();
        Name.text = stat.Target.Name;
        Score.text = stat.Stats[DeathmatchStatistics.StatParamType.Score].ToString("F0");
        Kills.text = stat.Stats[DeathmatchStatistics.StatParamType.Kill].ToString("F0");
        Deaths.text = stat.Stats[DeathmatchStatistics.StatParamType.Death].ToString("F0");
        if (teamFlag != new Color())
        {
            TeamMarker.color = teamFlag;
            TeamMarker.gameObject.SetActive(true);
        }
        else
        {
            TeamMarker.gameObject.SetActive(false);
        }
        RankIcon.sprite = RankList.GetRankInfo(stat.Target.PlayerParams.Level).Icon;
        RankIcon.gameObject.SetActive(true);
        Flag.sprite = CountryFlagsList.GetFlag(stat.Target.PlayerParams.Region.ToLower());
        Flag.gameObject.SetActive(true);
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Placeholder row for a player who has not joined yet. The row shows zeros and hides the
    /// marker, rank icon and flag.
    /// </summary>
    public void ShowWaiting(int place)
    {
        Place.text = place.ToString();
        Name.text = Localizator.s("waiting");
        Score.text = "0";
        Kills.text = "0";
        Deaths.text = "0";

        TeamMarker.gameObject.SetActive(false);
        RankIcon.gameObject.SetActive(false);
        Flag.gameObject.SetActive(false);
        gameObject.SetActive(true);
    }
}

/*
 * Shows a team header in the statistics grid with the team's colour and total score.
 */
using UnityEngine;
using UnityEngine.UI;

public class DeathmatchStatisticsTeamElement : MonoBehaviour
{
    [SerializeField]
    private Image teamMarker;
    [SerializeField]
    private Text teamScore;

    public void Show(string score, Color teamFlag)
    {
        teamMarker.color = teamFlag;
        teamScore.text = score;
        gameObject.SetActive(true);
    }
}

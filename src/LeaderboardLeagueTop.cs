/*
 * Shows a league header: the localized text for the given description key, a countdown to
 * nextReset, and then the object itself.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardLeagueTop : MonoBehaviour
{
    [SerializeField]
    private Text description;
    [SerializeField]
    private LeaderboardTimer timer;

    public void Show(DateTime nextReset, string description)
    {
        this.description.text = Localizator.s(description);
        timer.Show(nextReset);
        gameObject.SetActive(true);
    }
}

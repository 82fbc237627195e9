/*
 * Shows the player's week league place and league icon on a button, listening to
 * LeaderboardWindow.OnLeagueGet and starting a timer that calls RequestWeekLeague. Each new place
 * is compared with the one saved in PlayerPrefs, animated when changed, tinted by direction, and
 * saved.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class LeagueButton : MonoBehaviour
{
    [SerializeField]
    Image fieldOff;
    [SerializeField]
    Image fieldOn;
    [SerializeField]
    Text place;
    [SerializeField]
    Image icon;

    [SerializeField]
    Color downColor;
    [SerializeField]
    Color upColor;

    bool colorPlaced;
    Sequence sequence;

	void Awake ()
    {
        colorPlaced = false;
        LeaderboardWindow.OnLeagueGet.AddListener(Refresh);
        Refresh(LeaderboardWindow.GetWeekLeaguePlace());
        Timer.StartTimer(1, LeaderboardWindow.RequestWeekLeague, true);

        // Runs after the first Refresh, so the saved place, or "--", overwrites any text Refresh
        // set.
        if (PlayerPrefs.HasKey("LastCheckedLeaguePlace"))
            place.text = PlayerPrefs.GetInt("LastCheckedLeaguePlace").ToString();
        else
            place.text = "--";
    }

    /// <summary>
    /// The parameter hides the place field, so the Text is reached through this.place.
    /// </summary>
    void Refresh(int place)
    {
        if (place < 0)
        {
            fieldOn.gameObject.SetActive(false);
            fieldOff.gameObject.SetActive(true);
        }
        else
        {
            // With no saved place, 25 is used for comparison; a larger number than the saved one
            // uses downColor, otherwise upColor.
            int checkedPlace = PlayerPrefs.GetInt("LastCheckedLeaguePlace", 25);
            if (checkedPlace == place)
                this.place.text = place.ToString();
            else
                PlaceAnimation(place.ToString());

            // The tint is recomputed only on the first refresh or when the place changed.
            if (!colorPlaced || checkedPlace != place)
                fieldOn.color = checkedPlace < place ? downColor : upColor;

            fieldOn.gameObject.SetActive(true);
            fieldOff.gameObject.SetActive(false);

            colorPlaced = true;
            PlayerPrefs.SetInt("LastCheckedLeaguePlace", place);
            AmplitudeParams.RefreshLeague();
        }

        icon.sprite = LeagueList.GetLeague(StaticData.PlayerParams.League).Icon;
    }

    void PlaceAnimation(string newPlace)
    {
        sequence = DOTween.Sequence();

        // Grows to triple size, swaps the text 0.1 s later, holds 0.3 s, then shrinks back;
        // SetUpdate(true) keeps it running regardless of Time.timeScale.
        sequence.Append(place.transform.DOScale(3f, 0.6f));
        sequence.Append(DOVirtual.DelayedCall(0.1f, () => { place.text = newPlace; }));
        sequence.AppendInterval(0.3f);
        sequence.Append(place.transform.DOScale(1f, 0.4f));

        sequence.SetUpdate(true);
    }

    void OnDestroy()
    {
        if (sequence != null) sequence.Kill();
        LeaderboardWindow.OnLeagueGet.RemoveListener(Refresh);
    }
}

/*
 * Fills one leaderboard row from a player snapshot and optionally moves a shared border object
 * onto the row to mark it.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>One row of a leaderboard: place, flag, name, experience and league.</summary>
public class LeaderboardPlayer : MonoBehaviour
{
    [SerializeField] private Text place;
    [SerializeField] private Text playerName;
    [SerializeField] private Text experience;
    [SerializeField] private Image flag;

    protected DataBaseManager.PlayerSnapshot playerSnapshot;

    public void Show(int place, int experience, DataBaseManager.PlayerSnapshot playerSnapshot, Color fieldColor, Transform playerBorder = null)
    {
        this.playerSnapshot = playerSnapshot;
        Image background = GetComponent<Image>();
        // The row's Image takes the colour only when one is present.
        if (background != null) background.color = fieldColor;
        if (playerBorder != null)
        {
            // The border is reparented to this row and centred on it, so it leaves any row it was
            // on before.
            playerBorder.SetParent(transform);
            playerBorder.localPosition = Vector3.zero;
            playerBorder.gameObject.SetActive(true);
        }
        this.place.text = place.ToString();
        playerName.text = playerSnapshot.PlayerParams.Name;
        // Shows the experience value passed in, not one read from the snapshot.
        this.experience.text = experience.ToString();
        flag.sprite = CountryFlagsList.GetFlag(playerSnapshot.PlayerParams.Region);
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Changes only the place text and keeps the rest of the row as it is.
    /// </summary>
    public void SetPlace(int place)
    {
        this.place.text = place.ToString();
    }
}

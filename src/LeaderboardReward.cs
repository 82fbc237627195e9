/*
 * Fills in a league result's reward line: a league transfer, coins and crystals, each shown only
 * when present, or a single no_rewards text when there is none. Any item after the first one shown
 * gets a "+ " prefix.
 */
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardReward : MonoBehaviour
{
    [SerializeField]
    private Text leagueText;
    [SerializeField]
    private Image leagueIcon;
    [SerializeField]
    private Text coinsCount;
    [SerializeField]
    private Image coinsIcon;
    [SerializeField]
    private Text diamondCount;
    [SerializeField]
    private Image diamondIcon;

    public void Show(int league, int coins, int crystals)
    {
        // A league below 0 means no transfer; coins and crystals count only when above 0.
        if (league < 0 && coins <= 0 && crystals <= 0)
        {
            leagueText.gameObject.SetActive(true);
            leagueText.text = Localizator.s("no_rewards");
            leagueIcon.gameObject.SetActive(false);
            coinsIcon.gameObject.SetActive(false);
            coinsCount.gameObject.SetActive(false);
            diamondIcon.gameObject.SetActive(false);
            diamondCount.gameObject.SetActive(false);
        }
        else
        {
            if (league >= 0)
            {
                // LeagueList.GetLeague supplies the name key and the icon.
                LeagueInfo leagueInfo = LeagueList.GetLeague(league);
                leagueText.text = Localizator.s("transfer_to") + " " + Localizator.s(leagueInfo.Name);
                leagueText.gameObject.SetActive(true);
                leagueIcon.sprite = leagueInfo.Icon;
                leagueIcon.gameObject.SetActive(true);
            }
            else
            {
                leagueIcon.gameObject.SetActive(false);
                leagueText.gameObject.SetActive(false);
            }
            if (coins > 0)
            {
                coinsCount.text = (league >= 0 ? "+ " : string.Empty) + coins.ToString();
                coinsIcon.gameObject.SetActive(true);
                coinsCount.gameObject.SetActive(true);
            }
            else
            {
                coinsIcon.gameObject.SetActive(false);
                coinsCount.gameObject.SetActive(false);
            }
            if (crystals > 0)
            {
                // Example: league -1, coins 100, crystals 5 gives "100" and "+ 5". League 2, coins
                // 0, crystals 5 gives the transfer text and "+ 5".
                diamondCount.text = (league >= 0 || coins > 0 ? "+ " : string.Empty) + crystals.ToString();
                diamondIcon.gameObject.SetActive(true);
                diamondCount.gameObject.SetActive(true);
            }
            else
            {
                diamondIcon.gameObject.SetActive(false);
                diamondCount.gameObject.SetActive(false);
            }
        }
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}

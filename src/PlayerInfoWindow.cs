/*
 * Fills the player card from the player's params, rank list and lifetime statistics each time it
 * opens, then shows the screen. The name button opens the name window.
 */
using Dordevel.UI;
using UnityEngine.UI;

/// <summary>The player's card: name, flag, level, rank and battle statistics.</summary>
public class PlayerInfoWindow : AbstractScreen
{
    public Text Name;
    public Image Flag;
    public Text Level;
    public Image RankIcon;
    public Text Rank;
    public Text Battles;
    public Text Wins;
    public Text Kills;
    public Text Deaths;
    public Text Accuracy;

    public override void Show(object[] args = null)
    {
        var player = StaticData.PlayerParams;
        Name.text = player.Name;
        Flag.sprite = CountryFlagsList.GetFlag(player.Region);
        Level.text = player.Level.ToString();
        var rank = RankList.GetRankInfo(player.Level);
        RankIcon.sprite = rank.Icon;
        Rank.text = Localizator.s(rank.Name);
        // F0 writes the float totals as whole numbers.
        Battles.text = PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.DeathMatchStart).ToString("F0");
        Wins.text = PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.DeathMatchWon).ToString("F0");
        Kills.text = PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.DeathMatchKill).ToString("F0");
        Deaths.text = PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.Death).ToString("F0");
        float shots = PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.BulletShot);
        // Hits as a share of shots, rounded: 30 hits of 120 shots show "25%". With no shots it
        // shows "0%".
        Accuracy.text = (shots > 0 ? PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.BulletHit) / shots * 100 : 0).ToString("F0") + "%";
        base.Show(args);
    }

    /// <summary>The name button: the player name window.</summary>
    public void ChangeName()
    {
        ScreenController.Show<PlayerNameWindow>();
    }
}

/*
 * Shows the level-up message with level, rank name, rank icon and sound only when the player's
 * level is above the level it last recorded, and records the current level on every Init.
 */
using Dordevel;
using UnityEngine.UI;

/// <summary>The level-up message: it shows when the player's level rose since it last showed.</summary>
public class ExperienceWindow : ElementAnimator
{
    public Text Level;
    public Text Rank;
    public Image RankIcon;

    private const string ShownLevelKey = "ExperienceWindow_level";

    public override void Init()
    {
        base.Init();
        int level = StaticData.PlayerParams.Level;
        // With no saved value the default is the current level, so a first run never shows the
        // message.
        int shown = SavePrefs.GetInt(ShownLevelKey, level, true);
        if (level > shown)
        {
            Level.text = level.ToString();
            var rank = RankList.GetRankInfo(level);
            Rank.text = Localizator.s(rank.Name);
            RankIcon.sprite = rank.Icon;
            SoundManager.Play("level_up_window");
            Show();
        }
        else
        {
            InstantHide();
        }
        // Saved in both branches, so each rise shows once: saved 4 and level 6 shows "6", and the
        // next Init compares 6 with 6 and hides.
        SavePrefs.SetInt(ShownLevelKey, level, true);
    }
}

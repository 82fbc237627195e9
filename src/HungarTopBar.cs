/*
 * Top bar panel showing the player's name, experience fill, level and rank icon, plus back,
 * leaderboard, settings, shop and player-info buttons. It listens for screen changes from Start
 * until OnDestroy, so the back button can be disabled during the tutorial or while the bottom bar
 * is the current screen. Show fills in all values before the base panel shows.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Dordevel.UI;

public class HungarTopBar : AbstractPanel
{
	public HungarBottomBar HungarBottomBar;
    public HungarTopBarNameField PlayerName;
    public Image ExpFill;
    public Text LevelText;
    public Image PlayerRankIcon;
    public AnimatedButton BackButton;
    public AnimatedButton LeaderboardButton;
    /// <summary>
    /// The bottom bar held as IScreen, so it can be compared by reference with the current screen.
    /// </summary>
    private IScreen _hungarBottomBar;

    private void Start()
    {
        ScreenController.CurrentScreenChanged.AddListener(RefreshBackButton);
        _hungarBottomBar = HungarBottomBar;
        RefreshBackButton(ScreenController.GetCurrentScreen());
    }

    private void OnDestroy()
    {
        ScreenController.CurrentScreenChanged.RemoveListener(RefreshBackButton);
    }

    private void RefreshBackButton(IScreen screen)
    {
        if (HungarTutorial.isActive)
        {
            BackButton.interactable = false;
            return;
        }
        
        // The bottom bar counts as the root screen, where back is disabled; every other screen
        // enables it.
        if (screen != _hungarBottomBar)
        {
            BackButton.interactable = true;
            return;
        }
        BackButton.interactable = false;
    }
    
	public void Back()
    {
        ScreenController.GoBack();
    }

    public void Leaderboard()
    {
        ScreenController.Show<LeaderboardWindow>();
    }

    public void Settings()
	{
        SettingsWindow.Show();
	}

	public void Shop()
	{
        ScreenController.Show<ShopWindow>();
	}

    public void PlayerInfo()
	{
        ScreenController.Show<PlayerInfoWindow>();
	}

    public override void Show(object[] args = null)
    {
        PlayerName.Refresh();
        // Fill is current experience over the experience needed for the next level, so 150 of 300
        // gives 0.5.
        ExpFill.fillAmount = global::PlayerInfo.Get(global::PlayerInfo.Param.Experience)/Constants.ExpToLevel(StaticData.PlayerParams.Level + 1);
        LevelText.text = Localizator.s("Lv")+". "+StaticData.PlayerParams.Level;
        PlayerRankIcon.sprite = RankList.GetRankInfo(StaticData.PlayerParams.Level).Icon;
        RefreshBackButton(ScreenController.GetCurrentScreen());
        base.Show(args);
    }
}

/*
 * Bottom navigation bar of the main menu: its button handlers open the mission, garage,
 * technology, leaderboard and camouflage screens, and it shows and hides a left and a right child
 * bar together with itself. Each Show recomputes badge counters, one for technology upgrades the
 * player can afford and has not yet viewed, one for tanks that can be bought and have not been
 * viewed in the shop. All badges stay hidden until the tutorial is inactive and has reached its
 * last step. The same tutorial rule gates the right bar on Show, InstantShow and Return, while the
 * left bar is shown every time.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Dordevel;
using Dordevel.UI;

public class HungarBottomBar : AbstractScreen
{
    public AnimatedButton[] Buttons;
		
	[SerializeField]
	private GameObject technoWarningDelivered;
	[SerializeField]
	private GameObject technoWarningAvaible;
	[SerializeField]
	private Text technoWarningAvaibleText;
		
	[SerializeField]
	private GameObject tanksWarningAvaible;
	[SerializeField]
	private Text tanksWarningAvaibleText;
	[SerializeField]
	private HungarRightBar rightBar;
	[SerializeField] 
	private HungarLeftBar leftBar;
		
	private TutorialMessage noteMessage;
    public override void Init()
    {
        base.Init();

        Refresh();
		rightBar.Init();
		leftBar.Init();
    }
    public void Refresh()
    {
	}

    public override void Show(object[] args = null)
    {
        // Buttons are reset before badges and the base animation so each opening starts from their
        // reset state.
        for (int i = 0; i < Buttons.Length; i++)
        {
            Buttons[i].Reset();
        }
		ShowTechWarnings();
        base.Show(args);
		// The right bar appears only after the tutorial is finished and inactive; the left bar is
		// shown regardless.
		if (!HungarTutorial.isActive && HungarTutorial.GetStep() >= HungarTutorial.LastStep)
		{
			rightBar.Show();
		}
		leftBar.Show();
    }

	private void ShowTechWarnings()
	{
		// During the tutorial, or before its last step, every badge is hidden and no counts are
		// computed.
		if (HungarTutorial.isActive || HungarTutorial.GetStep() < HungarTutorial.LastStep)
		{
			technoWarningAvaible.SetActive(false);
			technoWarningDelivered.SetActive(false);
			tanksWarningAvaible.SetActive(false);
		    return;
		}

		// Delivered technologies take priority and replace the available-count badge; when
		// TechnologyDelivery is set the available badge is hidden as well.
		if (StaticData.TechnologiesDelivered.Count > 0)
		{
			technoWarningDelivered.SetActive(true);
			technoWarningAvaible.SetActive(false);
		}
		else
		{
			technoWarningDelivered.SetActive(false);

			if (StaticData.TechnologyDelivery != null)
			{
				technoWarningAvaible.SetActive(false);
			}
			else
			{
				// Counts technologies whose next level for the current tank's class meets its
				// requirement, is affordable at the tank's upgrade price for that level, and is
				// above the level the technology window last recorded as shown.
				int warningcount = 0;

				TankParams currentTank = TankParamsList.GetTank(StaticData.PlayerParams.TankID);

				for (int i = 0; i < TechnologiesList.Instance.Technologies.Length; i++)
				{
					Technology technology = TechnologiesList.Instance.Technologies[i];

					int levelCount = technology.TankClass[currentTank.Class].Levels.Length;
					int currentLevel = StaticData.Technologies[StaticData.PlayerParams.TankID][technology.ID];
					// A negative stored level is treated as 0, so the first level is checked.
					if (currentLevel < 0)
					{
						currentLevel = 0;
					}

					// Technologies already at their last level are skipped, which also keeps
					// Levels[currentLevel] within range.
					if (currentLevel >= levelCount)
					{
						continue;
					}

					if (TechnoWindow.GetShowedTechnology(technology.TechnoType) < currentLevel &&
						PlayerInfo.Check(currentTank.UpgradePrices[currentLevel]) && technology.TankClass[currentTank.Class].Levels[currentLevel].Requirement.Avaible)
					{
						warningcount++;
					}
				}

				if (warningcount > 0)
				{
					technoWarningAvaible.SetActive(true);
					technoWarningAvaibleText.text = warningcount.ToString();
				}
				else
				{
					technoWarningAvaible.SetActive(false);
				}
			}
		}

		// Counted independently of the technology branch: a tank counts when it is not bought, not
		// yet shown in the shop and affordable now; with 3 such tanks the badge reads 3, with 0 it
		// is hidden.
		int tankcount = 0;
		for (int i = 0; i < TankParamsList.Instant.TankParams.Length; i++)
		{
			int id = TankParamsList.Instant.TankParams[i].ID;
			if (!StaticData.BoughtTanks.Contains(id))
			{
				if (!TankShopWindow.GetShowedTank(id))
				{
					if (PlayerInfo.Check(TankParamsList.Instant.TankParams[i].Price))
					{
						tankcount++;
					}
				}
			}
		}

		tanksWarningAvaible.SetActive(tankcount > 0);
		tanksWarningAvaibleText.text = tankcount.ToString();
	}
	/// <summary>
	/// Hides the note message if one is set, then both child bars.
	/// </summary>
	public override void Hide(System.Action onHideCallback)
	{
        base.Hide(onHideCallback);
		if (noteMessage != null)
		{
			noteMessage.Hide();
		}
		rightBar.Hide();
		leftBar.Hide();
	}

	public void Fight()
	{
        ScreenController.Show<MissionChooseWindow>();
    }

    public void Garage()
	{
        ScreenController.Show<TankShopWindow>();
    }

    public void Techno()
	{
        ScreenController.Show<TechnoWindow>();
    }
    public void League()
    {
        ScreenController.Show<LeaderboardWindow>();
	}

    public void Cards()
    {
        NotAwaibleWindow.Show();
    }
    
    public void Camouflages()
    {
        ScreenController.Show<CamouflagesShopWindow>();
    }

    public override void InstantHide()
	{
        base.InstantHide();
		rightBar.InstantHide();
		leftBar.InstantHide();
    }

	/// <summary>
	/// Same tutorial rule as Show for the right bar, without resetting buttons or recomputing
	/// badges.
	/// </summary>
	public override void InstantShow()
	{
        base.InstantShow();

		if (!HungarTutorial.isActive && HungarTutorial.GetStep() >= HungarTutorial.LastStep)
		{
			rightBar.InstantShow();
		}

		leftBar.InstantShow();
	}
	
	/// <summary>
	/// Re-shows the child bars with the Show rule but keeps the badges from the last Show.
	/// </summary>
	public override void Return()
	{
		base.Return();
		if (!HungarTutorial.isActive && HungarTutorial.GetStep() >= HungarTutorial.LastStep)
	    {
			rightBar.Show();
	    }

		leftBar.Show();
	}
}

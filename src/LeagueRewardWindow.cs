/*
 * Credits league rewards to the player and presents them in one window kept in a static field,
 * which ShowStatic finds in the scene or loads from a Resources prefab on first use. Show builds a
 * single DOTween sequence: either a delayed failure animation, or icons that pop in and count the
 * coin and crystal totals up from zero. The sequence is played once the element animator calls
 * OnShow. Hide and every new Show kill the running sequence first.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class LeagueRewardWindow : MonoBehaviour
{
	[SerializeField] Image leagueIcon = null;
	[SerializeField] Image leagueIconNew = null;
	[SerializeField] Image windowHead = null;
	[SerializeField] GameObject leagueFailText = null;
	[SerializeField] GameObject leagueRewards = null;
	[SerializeField] Transform coinIcon = null;
	[SerializeField] Transform crystalIcon = null;
	[SerializeField] Text coinText = null;
	[SerializeField] Text crystalText = null;
	[SerializeField] Animation animation = null;
	[SerializeField] Sprite headWon = null;
	[SerializeField] Sprite headLose = null;

	/// <summary>
	/// Shared window reused by every ShowStatic call and filled once by GenerateWindow.
	/// </summary>
	static LeagueRewardWindow instance = null;

	IElementAnimator animator;
	Sequence showSequence;

	static void GenerateWindow()
	{
		if(instance != null)
			return;

		instance = FindObjectOfType<LeagueRewardWindow>();
		if(instance == null)
		{
			GameObject prefab = Instantiate(Resources.Load("Prefab/LeagueRewardWindow")) as GameObject;
			instance = prefab.GetComponent<LeagueRewardWindow>();
		}
		// The animator is optional; without one, Show and Hide fall back to toggling the
		// GameObject.
		instance.animator = instance.GetComponent<IElementAnimator>();
		if(instance.animator != null)
			instance.animator.Init(false);
	}
	public static void ShowStatic(int league,int reward, int lastLeague, bool show)
	{
		GenerateWindow();
		instance.Show(league, reward, lastLeague, show);
	}
	public void Show(int league, int reward, int lastLeague, bool show)
	{
		// Kills the previous run so its pending counters and sound callbacks cannot fire on the
		// reused window.
		if(showSequence != null)
		{
			showSequence.Kill();
		}

		showSequence = DOTween.Sequence();

        leagueIcon.sprite = LeagueList.GetLeague(lastLeague).Icon;

		Price[] rewards = LeagueList.GetRewards(league, reward);

		leagueIconNew.sprite = LeagueList.GetLeague(league).Icon;
		leagueIconNew.gameObject.SetActive(false);

		// Every reward is credited, even when show is false, but only Money and PremiumMoney are
		// summed for display. For example, Money 100, PremiumMoney 5 and Money 50 give coins 150
		// and crystals 5.
		int coins = 0, crystals = 0;
		for(int i=0; i<rewards.Length; i++)
		{
			PlayerInfo.Add(rewards[i]);

			if(rewards[i].Type == PlayerInfo.Param.Money)
			{
				coins += (int)rewards[i].Value;
			}
			else if(rewards[i].Type == PlayerInfo.Param.PremiumMoney)
			{
				crystals += (int)rewards[i].Value;
			}
		}

		if(!show)
		{
			gameObject.SetActive(false);
			return;
		}

		// A reward of 0 shows the fail text and the losing header, and the fail animation and
		// sound follow after 2 seconds.
		if (reward == 0)
		{
			leagueRewards.SetActive(false);
			leagueFailText.SetActive(true);

			showSequence.Append(
				DOVirtual.DelayedCall(2f, () => 
				{
					animation.Play("LeagueRewardShowFail");
					Dordevel.SoundManager.Play("league_defeat");
				})
			);

			windowHead.sprite = headLose;
		}
		else
		{
			windowHead.sprite = headWon;
			leagueRewards.SetActive(true);
			leagueFailText.SetActive(false);
			crystalIcon.localScale = Vector3.zero;

			// On a win the sequence waits 1 s, then each shown currency takes a 0.3 s scale-in and
			// a 0.5 s count. With both currencies and reward 2, the level-up call fires at 1 + 0.8
			// + 0.8 + 0.5 = 3.1 s.
			showSequence.AppendInterval(1f);
			if (coins > 0)
			{
				coinIcon.localScale = Vector3.zero;
				coinIcon.gameObject.SetActive(true);
    		coinText.text = "0";
    		showSequence.Append(coinIcon.DOScale(1, 0.3f));
				showSequence.Append(
					DOVirtual.Float(0, coins, .5f, value => 
					{
        	  // F0 shows the tweened float as a whole number, so the label ends on the exact
        	  // total.
        	  coinText.text = value.ToString("F0");
				  })
				);
			}
			else
			{
				coinIcon.gameObject.SetActive(false);
			}

			if(crystals > 0)
			{
				crystalIcon.localScale = Vector3.zero;
				crystalIcon.gameObject.SetActive(true);
    		crystalText.text = "0";
    		showSequence.Append(crystalIcon.DOScale(1, 0.3f));
				showSequence.Append(
					DOVirtual.Float(0, crystals, .5f, value => 
					{
            crystalText.text = value.ToString("F0");
          })
        );
			}
			else
			{
				crystalIcon.gameObject.SetActive(false);
			}

			if (reward == 2)
			{
				showSequence.Append(
					DOVirtual.DelayedCall(0.5f,()=>
					{
						animation.Play("LeagueRewardShowUp");
						Dordevel.SoundManager.Play("level_up_window");
					})
				);
			}
		}

		if(animator != null)
		{
			// Playing from OnShow holds the counting back until the animator invokes that
			// callback.
			animator.OnShow = () =>
			{
				showSequence.Play();
			};
			animator.Show();
		}
		else
		{
      gameObject.SetActive(true);
			showSequence.Play();
		}
	}
	public void Hide()
	{
		if(showSequence != null)
		{
			showSequence.Kill();
		}

		if(animator != null)
		{
			animator.Hide(null);
		}
		else
		{
			gameObject.SetActive(false);
		}
	}
}

/*
 * Shows a popup for one technology that was just raised by a level, comparing one tank stat before
 * and after. Show builds stat values from the current technology levels and from a copy with that
 * technology one level lower, then divides each by the stat's reference value. The display then
 * counts up from the old value to the new one. Show calls Init itself, so it can be called first.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
public class TechnoEquipedPopup : MonoBehaviour
{
	public Image TankPartIcon;
	public Animation UpArrow;
	public Text StatName;
	public Text StatValue;
	public Text StatDelta;
	public Animation StatDeltaAnimation;
	public TechnoInfoStars Stars;
	private BasePopup animator;
	private bool initialized;
	public void Init()
	{
		if (initialized)
		{
			return;
		}
		animator = GetComponent<BasePopup>();
		animator.Init(false);
		animator.InstantHide();
		initialized = true;
	}
	public void Show(Technology tech, int level)
	{
		TankParamsManager tankParamsManager = new TankParamsManager(StaticData.PlayerParams.TankID, StaticData.Technologies[StaticData.PlayerParams.TankID]);
		int[] previousTechnologies = new int[StaticData.Technologies[StaticData.PlayerParams.TankID].Length];
		for (int i = 0; i < previousTechnologies.Length; i++)
		{
			previousTechnologies[i] = StaticData.Technologies[StaticData.PlayerParams.TankID][i];
			// Only the entry at index tech.ID is lowered, so the difference between the two
			// managers is the gain from this single level.
			if (i == tech.ID)
			{
				previousTechnologies[i]--;
			}
		}
		TankParamsManager previousTankParamsManager = new TankParamsManager(StaticData.PlayerParams.TankID, previousTechnologies);
		TankStat.StatType statType;
		// Each technology type maps to one stat, and unmatched types fall back to Health.
		switch (tech.TechnoType)
		{
		case Technology.Type.Armor:
			statType = TankStat.StatType.Health;
			break;
		case Technology.Type.Engine:
			statType = TankStat.StatType.Speed;
			break;
		case Technology.Type.Gun:
			statType = TankStat.StatType.Damage;
			break;
		case Technology.Type.Tower:
			statType = TankStat.StatType.ShootSpeed;
			break;
		case Technology.Type.Track:
			statType = TankStat.StatType.Mobility;
			break;
		case Technology.Type.Defence:
			statType = TankStat.StatType.Defence;
			break;
		default:
			statType = TankStat.StatType.Health;
			break;
		}
		TankStatWithIcon tankStat = TankParamsList.GetTankStat(statType);
		// Shoot speed is shown as 1 minus its ratio to the reference, so a smaller raw value shows
		// as a larger number: raw 0.5 with reference 2 gives 0.75, displayed as 750.
		if (statType == TankStat.StatType.ShootSpeed)
		{
			Show(tech, level, Localizator.s(tankStat.Type.ToString()), 1f - previousTankParamsManager.GetValue(statType) / tankStat.Value, 1f - tankParamsManager.GetValue(statType) / tankStat.Value, tankStat.Icon);
			return;
		}
		Show(tech, level, Localizator.s(tankStat.Type.ToString()), previousTankParamsManager.GetValue(statType) / tankStat.Value, tankParamsManager.GetValue(statType) / tankStat.Value, tankStat.Icon);
	}
	public void Show(Technology tech, int level, string statName, float value, float newValue, Sprite statIcon)
	{
		Init();
		TankPartIcon.sprite = statIcon;
		UpArrow.gameObject.SetActive(false);
		StatName.text = statName;
		SetValues(value, newValue);
		// For example, going from 0.25 to 0.27 shows "+20".
		StatDelta.text = "+" + ((newValue - value) * 1000f).ToString("F0");
		Color color = StatDelta.color;
		color.a = 1f;
		StatDelta.color = color;
		StatDelta.gameObject.SetActive(true);
		Stars.ResetAdditionStar();
		Stars.Show(level - 1, tech.TankClass[TankParamsList.GetTank(StaticData.PlayerParams.TankID).Class].Levels.Length, StaticData.PlayerParams.TankID);
		Stars.ShowStar(level - 1, Color.white, false);
		// With a BasePopup, the count-up waits for its show animation through OnShow; without one,
		// the object is activated and the count-up starts at once.
		if (animator != null)
		{
			animator.OnShow = () =>
			{
				StartAnimation(value, newValue);
			};
			animator.Show();
			return;
		}
		gameObject.SetActive(true);
		StartAnimation(value, newValue);
	}
	private void StartAnimation(float value, float newValue)
	{
		UpArrow.gameObject.SetActive(true);
		UpArrow.Play();
		// The tick formula gives value when time is 2 and newValue when time is 0. The completion
		// callback then pins the final value.
		Timer.StartTimer(2f, () =>
		{
			SetValues(newValue, newValue);
		}, true, time =>
		{
			SetValues(value + (newValue - value) * (1f - time / 2f), newValue);
		}, 0f);
		StatDeltaAnimation.Play();
	}
	/// <summary>
	/// Displays value × 1000 rounded to a whole number, so 0.7504 shows as 750.
	/// </summary>
	private void SetValues(float value, float newValue)
	{
		if (value < newValue)
		{
			StatValue.text = (value * 1000f).ToString("F0");
			return;
		}
		StatValue.text = (value * 1000f).ToString("F0");
	}
	public void Hide()
	{
		if (animator != null)
		{
			animator.Hide(null);
			return;
		}
		gameObject.SetActive(false);
	}
}

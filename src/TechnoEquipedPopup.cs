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
		if (this.initialized)
		{
			return;
		}
		this.animator = base.GetComponent<BasePopup>();
		this.animator.Init(false);
		this.animator.InstantHide();
		this.initialized = true;
	}
	public void Show(Technology tech, int level)
	{
		Weapon.WeaponType type = Weapon.WeaponType.Maingun;
		TankParamsManager tankParamsManager = new TankParamsManager(StaticData.PlayerParams.TankID, StaticData.Technologies[StaticData.PlayerParams.TankID]);
		int[] array = new int[StaticData.Technologies[StaticData.PlayerParams.TankID].Length];
		for (int i = 0; i < array.Length; i++)
		{
			array[i] = StaticData.Technologies[StaticData.PlayerParams.TankID][i];
			if (i == tech.ID)
			{
				array[i]--;
			}
		}
		TankParamsManager tankParamsManager2 = new TankParamsManager(StaticData.PlayerParams.TankID, array);
		TankStat.StatType type2;
		switch (tech.TechnoType)
		{
		case Technology.Type.Armor:
			type2 = TankStat.StatType.Health;
			break;
		case Technology.Type.Engine:
			type2 = TankStat.StatType.Speed;
			break;
		case Technology.Type.Gun:
			type2 = TankStat.StatType.Damage;
			break;
		case Technology.Type.Tower:
			type2 = TankStat.StatType.ShootSpeed;
			break;
		case Technology.Type.Track:
			type2 = TankStat.StatType.Mobility;
			break;
		case Technology.Type.Defence:
			type2 = TankStat.StatType.Defence;
			break;
		default:
			type2 = TankStat.StatType.Health;
			break;
		}
		TankStatWithIcon tankStat = TankParamsList.GetTankStat(type2);
		if (type2 == TankStat.StatType.ShootSpeed)
		{
			this.Show(tech, level, Localizator.s(tankStat.Type.ToString()), 1f - tankParamsManager2.GetValue(type2) / tankStat.Value, 1f - tankParamsManager.GetValue(type2) / tankStat.Value, tankStat.Icon);
			return;
		}
		this.Show(tech, level, Localizator.s(tankStat.Type.ToString()), tankParamsManager2.GetValue(type2) / tankStat.Value, tankParamsManager.GetValue(type2) / tankStat.Value, tankStat.Icon);
	}
	public void Show(Technology tech, int level, string statName, float value, float newValue, Sprite statIcon)
	{
		this.Init();
		this.TankPartIcon.sprite = statIcon;
		this.UpArrow.gameObject.SetActive(false);
		this.StatName.text = statName;
		this.SetValues(value, newValue);
		this.StatDelta.text = "+" + ((newValue - value) * 1000f).ToString("F0");
		Color color = this.StatDelta.color;
		color.a = 1f;
		this.StatDelta.color = color;
		this.StatDelta.gameObject.SetActive(true);
		this.Stars.ResetAdditionStar();
		this.Stars.Show(level - 1, tech.TankClass[TankParamsList.GetTank(StaticData.PlayerParams.TankID).Class].Levels.Length, StaticData.PlayerParams.TankID);
		this.Stars.ShowStar(level - 1, Color.white, false);
		if (this.animator != null)
		{
			this.animator.OnShow = delegate
			{
				this.StartAnimation(value, newValue);
			};
			this.animator.Show();
			return;
		}
		base.gameObject.SetActive(true);
		this.StartAnimation(value, newValue);
	}
	private void StartAnimation(float value, float newValue)
	{
		this.UpArrow.gameObject.SetActive(true);
		this.UpArrow.Play();
		Timer.StartTimer(2f, delegate
		{
			this.SetValues(newValue, newValue);
		}, true, delegate(float time)
		{
			this.SetValues(value + (newValue - value) * (1f - time / 2f), newValue);
		}, 0f);
		this.StatDeltaAnimation.Play();
	}
	private void SetValues(float value, float newValue)
	{
		if (value < newValue)
		{
			this.StatValue.text = (value * 1000f).ToString("F0");
			return;
		}
		this.StatValue.text = (value * 1000f).ToString("F0");
	}
	public void Hide()
	{
		if (this.animator != null)
		{
			this.animator.Hide(null);
			return;
		}
		base.gameObject.SetActive(false);
	}
}

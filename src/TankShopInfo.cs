/*
 * Detail panel for one tank in the tank shop: Show picks a single state and toggles buttons and
 * texts to match. Buy and Equip change saved player data and then ask the static ShopWindow to
 * refresh, which calls Show again with the new state. ShopWindow must be set by
 * TankShopWindow.Show before these buttons are used.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Dordevel;

public class TankShopInfo : MonoBehaviour
{
	public static TankShopWindow ShopWindow;
	public Text Name;
	public Text Description;
	public Text ActionText;
	public GameObject BuyButton;
	public GameObject EquipButton;
	public Text RequestText;
	public Text RequestText2;
	public Text BuyPrice;
	public Image BuyCoinIcon;
	public Sprite Money;
	public Sprite Crystal;
	public Image LockIcon;
	TankParams tankParams;
	
	/// <summary>
	/// States are checked in order and the first match wins: equipped, already bought, unavailable
	/// (negative requirement value), requirement unmet, otherwise buyable. So an equipped tank
	/// never shows a lock, even if its requirement is unmet.
	/// </summary>
	public void Show(TankParams tankParams)
	{
		this.tankParams = tankParams;
		Name.text = Localizator.s(tankParams.Name);
		Description.text = Localizator.s(tankParams.Description);
		LockIcon.gameObject.SetActive(false);
		ActionText.gameObject.SetActive(false);
		// Tank selected
		if (tankParams.ID == StaticData.PlayerParams.TankID)
		{
			BuyButton.SetActive(false);
			EquipButton.SetActive(false);
			RequestText.gameObject.SetActive(false);
			RequestText2.gameObject.SetActive(false);
			ActionText.text = Localizator.s("tank_selected").ToUpper();
			ActionText.gameObject.SetActive(true);
			return;
		}
		//Tank bought
		if (StaticData.BoughtTanks.Contains(tankParams.ID))
		{
			BuyButton.SetActive(false);
			EquipButton.SetActive(true);
			RequestText.gameObject.SetActive(false);
			RequestText2.gameObject.SetActive(false);
			return;
		}
		// Not avaible in this version
		if (tankParams.Requirements.Value < 0f)
		{
			BuyButton.SetActive(false);
			EquipButton.SetActive(false);
			LockIcon.gameObject.SetActive(true);
			RequestText.text = Localizator.s("NotAvaible");
			RequestText2.text = Localizator.s("in_this_version");
			RequestText.gameObject.SetActive(true);
			RequestText2.gameObject.SetActive(true);
			return;
		}
		// Requested level
		if (!tankParams.Requirements.Avaible)
		{
			BuyButton.SetActive(false);
			EquipButton.SetActive(false);
			LockIcon.gameObject.SetActive(true);
			RequestText.text = Localizator.s("Request") + ":";
			RequestText2.text = tankParams.Requirements.ToString();
			RequestText.gameObject.SetActive(true);
			RequestText2.gameObject.SetActive(true);
			return;
		}
		BuyButton.SetActive(true);
		EquipButton.SetActive(false);
		// The price shows without decimals; the coin icon is Money for Money prices and Crystal
		// for every other currency.
		BuyPrice.text = tankParams.Price.Value.ToString("F0");
		BuyCoinIcon.sprite = tankParams.Price.Type == PlayerInfo.Param.Money ? Money : Crystal;
		RequestText.gameObject.SetActive(false);
		RequestText2.gameObject.SetActive(false);
		
	}
	
	public void Buy()//Click on Buy
	{
		// PlayerInfo.Check decides affordability; on success the price is subtracted, and the tank
		// is recorded as bought and saved before Equip, so Equip's refresh shows it as selected.
		if (PlayerInfo.Check(tankParams.Price))
		{
			PlayerInfo.Add(-tankParams.Price);
			StaticData.BoughtTanks.Add(tankParams.ID);
			StaticData.Save();
			Equip();
			ShopWindow.BoughtPopup.Show(tankParams.Icon, false, 1f);
			
			Dordevel.SoundManager.Play("tank_buy", false);
			Amplitude.Instance.logEvent("tank_buy", new Dictionary<string, object>(){
				{"tank_name", tankParams.Name},
				{"level", tankParams.Class},
				{"battle_count", (int)PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.DeathMatchStart)}
			});
			AchivmentsManager.RefreshAchivment(AchivmentsManager.Achivment.AchivmentType.BuyTank);
		}
		else
		{
			PopupWindow.Show(Localizator.s("no_money"), Localizator.s("no_money_message"), 1);
			SoundManager.PlayClick();
		}
	}
	
	public void Equip()//Click on Equip
	{
		// Equip only sets StaticData.PlayerParams.TankID and redraws; it does not call
		// StaticData.Save itself.
		StaticData.PlayerParams.TankID = tankParams.ID;
		ShopWindow.Refresh(tankParams);
	}
}

/*
 * One row in the tank shop list showing name, icon and class, with a lock overlay; clicking it
 * makes the static ShopWindow display this tank.
 */
using UnityEngine;
using UnityEngine.UI;
using Dordevel;

public class TankShopListElement : MonoBehaviour
{
	[SerializeField]
	Text name;
	[SerializeField]
	Image icon;
	[SerializeField]
	Text classText;
	[SerializeField]
	Image classIcon;
	[SerializeField]
	GameObject lockObject;
	[SerializeField]
	Text lockText;
	[SerializeField]
	Text lockText2;
	
	public static TankShopWindow ShopWindow;
	TankParams tankParams;
	
	public TankParams TankParams
	{
		get { return tankParams; }
	}
	
	public void Show(TankParams tankParams)
	{
		this.tankParams = tankParams;
		name.text = Localizator.s(tankParams.Name);
		icon.sprite = tankParams.Icon;
		// Class name and icon come from TankClasses indexed by the tank's Class number.
		classText.text = Localizator.s(TankParamsList.Instant.TankClasses[tankParams.Class].Name);
		classIcon.sprite = TankParamsList.Instant.TankClasses[tankParams.Class].Icon;
		// A bought tank never shows the lock, even if its requirement is not met.
		if (!tankParams.Requirements.Avaible && !StaticData.BoughtTanks.Contains(tankParams.ID))
		{
			lockText.text = Localizator.s("Request") + ":";
			lockText2.text = tankParams.Requirements.ToString();
			lockObject.SetActive(true);
		}
		else
		{
			lockObject.SetActive(false);
		}
		gameObject.SetActive(true);
	}
	
	public void Click()
	{
		SoundManager.PlayClick();
		ShopWindow.Refresh(tankParams);
	}
	
	public void Hide()
	{
		gameObject.SetActive(false);
	}
}

/*
 * Tank shop screen: Show fills the list sorted by class then price, and Refresh points the info
 * panel, stat bars, selection marker and 3D model at one tank. Tank models are instantiated on
 * first view and kept, with only one active at a time, and hiding the screen switches the model
 * back to the equipped tank. It also records which tanks were viewed, readable through the static
 * GetShowedTank.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Dordevel;
using Dordevel.UI;

public class TankShopWindow : AbstractScreen
{
	public TankShopParamField TankParams;
	public Transform ElementsParent;
	public TankShopInfo TankInfo;
	public Transform ListElementSelect;
	public GameObject DefaultTankObject;
	public TankShopBoughtPopup BoughtPopup;
	
	public static TankSkinController CurrentTank
	{
		get { return currentTank; }
	}
	
	static TankSkinController currentTank = null;
	bool isActive = false;
	Dictionary<int, GameObject> tanksObjects;
	TankShopListElement[] elements;
	/// <summary>
	/// Per tank ID, whether Refresh has shown it during this instance's life; all start false in
	/// Awake.
	/// </summary>
	private Dictionary<int, bool> showedTanks;
	
	void Awake()
	{
		showedTanks = new Dictionary<int, bool>();
		for (int i = 0; i < TankParamsList.Instant.TankParams.Length; i++)
		{
			showedTanks.Add(TankParamsList.Instant.TankParams[i].ID, false);
		}
		instance = this;
	}
	
	public override void Init()
	{
		elements = ElementsParent.GetComponentsInChildren<TankShopListElement>();
		base.Init();
	}
	
	public override void Show(object[] args = null)
	{
		isActive = true;
		TankShopInfo.ShopWindow = this;
		TankShopListElement.ShopWindow = this;
		ShowListElements();
		Refresh(TankParamsList.GetTank(StaticData.PlayerParams.TankID));
		HungarCamera.MovePositionStatic(HungarCamera.CameraPositionType.Top);
		base.Show(args);
	}
	
	public void Refresh(TankParams tankParams)
	{
		TankInfo.Show(tankParams);
		TankParams.Show(tankParams);
		// First needs a list element with this ID, so every tank passed here must be in the list.
		TankShopListElement listElement = elements.First(x => x.TankParams.ID == tankParams.ID);
		ListElementSelect.position = listElement.transform.position;
		// Parenting the marker to the element keeps it on that row if the row moves.
		ListElementSelect.parent = listElement.transform;
		ShowTankObject(tankParams.ID);
		showedTanks[tankParams.ID] = true;
	}
	
	/// <summary>
	/// Setup tank skin
	/// </summary>
	void ShowTankObject(int tankId)
	{
		if (tanksObjects == null)
			tanksObjects = new Dictionary<int, GameObject>();
		
		bool hasModel = false;
		
		// A model is made once per tank ID that has a prefab, and reused afterwards.
		if (!tanksObjects.ContainsKey(tankId) && TankParamsList.GetTank(tankId).HungarPrefab != null)
		{
			GameObject tankSkinObject = Instantiate(TankParamsList.GetTank(tankId).HungarPrefab,
				DefaultTankObject.transform.parent);
			tankSkinObject.transform.localPosition = Vector3.zero;
			tankSkinObject.transform.localEulerAngles = Vector3.zero;
			tanksObjects.Add(tankId, tankSkinObject);
		}
		
		if (tanksObjects.Count > 0)
		{
			foreach (KeyValuePair<int, GameObject> objectPair in tanksObjects)
			{
				if (objectPair.Key == tankId)
				{
					objectPair.Value.SetActive(true);
				
					TankSkinController skinController = objectPair.Value.GetComponent<TankSkinController>();
					if (skinController != null)
					{
						// Before tutorial step 13 the model gets the equipment list {-1}; later it
						// gets the tank's saved equipment, which also becomes the player's
						// equipped cards.
						if (HungarTutorial.GetStep() < 13)
						{
							skinController.Init(new[] {-1});
						}
						else
						{
							skinController.Init(StaticData.TanksEquipment[tankId]);
							StaticData.PlayerParams.EquipedCards = StaticData.TanksEquipment[tankId].ToList();
						}
					}

					currentTank = skinController;
					hasModel = true;
				}
				else
				{
					objectPair.Value.SetActive(false);
				}
			}
		}
		
		// The placeholder shows when the requested tank has no model.
		DefaultTankObject.SetActive(!hasModel);
	}
	
	private void ShowListElements()
	{
		int shown = 0;
		List<TankParams> showedTanks = new List<TankParams>();
		int tClass = 0;
		
		// Tanks are sorted by price, then collected class by class from 0 upward, e.g. classes 1,
		// 0, 0 become the two class 0 tanks by price, then the class 1 tank.
		List<TankParams> tanksByPrice = TankParamsList.Instant.TankParams.OrderBy(x => x.Price.Value).ToList();
		while (showedTanks.Count < tanksByPrice.Count)
		{
			for (int i = 0; i < tanksByPrice.Count; i++)
			{
				if (tanksByPrice[i].Class == tClass)
				{
					showedTanks.Add(tanksByPrice[i]);
				}
			}
			tClass++;
		}
		
		for (int i = 0; i < showedTanks.Count; i++)
		{
			elements[shown].Show(showedTanks[i]);
			shown++;
		}
		
		while (shown < elements.Length)
			elements[shown++].Hide();
	}
	
	public override void Hide(System.Action onHideCallback)
	{
		HungarCamera.MovePositionStatic(HungarCamera.CameraPositionType.Center);
		ShowCurrentTank();
		isActive = false;
		base.Hide(onHideCallback);
	}
	
	public void ShowCurrentTank()
	{
		ShowTankObject(StaticData.PlayerParams.TankID);
	}
	
	private void OnDestroy()
	{
		currentTank = null;
		instance = null;
	}
	
	private static TankShopWindow instance;
	
	/// <summary>
	/// With no window alive, every tank counts as shown.
	/// </summary>
	public static bool GetShowedTank(int id)
	{
		if (instance == null)
			return true;
		else
			return instance.showedTanks[id];
	}
	
}

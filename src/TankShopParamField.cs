/*
 * Shows stat bars comparing the equipped tank with a chosen tank, each stat divided by the
 * reference value from TankParamsList.
 */
using UnityEngine;
using UnityEngine.UI;
using Dordevel;

public class TankShopParamField : MonoBehaviour
{
	[SerializeField]
	Transform ElemsParent;
	private TechnoTankParamElem[] elems;
	
	public void Show(TankParams tankParams)
	{
		// Bars are looked up once and cached.
		if (elems == null || elems.Length == 0)
			elems = ElemsParent.GetComponentsInChildren<TechnoTankParamElem>();
		TankParamsManager curTankParamsManager = new TankParamsManager(StaticData.PlayerParams.TankID, StaticData.Technologies[StaticData.PlayerParams.TankID]);
		TankParamsManager tankParamsManager = new TankParamsManager(tankParams.ID, StaticData.Technologies[tankParams.ID]);
		int paramsCount = 0;
		
		// Stats are taken as enum values 0 to count-1, one bar each; any bars left over are
		// hidden.
		for (int i = 0; i < System.Enum.GetValues(typeof(TankStat.StatType)).Length; i++)
		{
			TankStat.StatType statType = (TankStat.StatType)i;
			TankStatWithIcon statWithIcon = TankParamsList.GetTankStat(statType);
			// ShootSpeed is inverted so lower values give longer bars: value 0.5 with reference 2
			// gives 1 - 0.25 = 0.75.
			if (statType == TankStat.StatType.ShootSpeed) {
				elems[paramsCount].Show(statType.ToString(), 1f - curTankParamsManager.GetValue(statType) / statWithIcon.Value, 1f - tankParamsManager.GetValue(statType) / statWithIcon.Value, statWithIcon.Icon);
			} else {
				elems[paramsCount].Show(statType.ToString(), curTankParamsManager.GetValue(statType) / statWithIcon.Value, tankParamsManager.GetValue(statType) / statWithIcon.Value, statWithIcon.Icon);
			}
			paramsCount++;
		}
		
		while (paramsCount < elems.Length)
			elems[paramsCount++].Hide();
	}
	
}

/*
 * Gives a tank's renderers one shared copy of a base material and fills that copy's camouflage and
 * decal texture slots from an array of equipped item ids. Init must run before Refresh, because
 * Refresh writes to the copy that Init creates. IsVisible reports whether any collected renderer
 * is on screen.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class TankSkinController : MonoBehaviour
{
	[SerializeField]
	private Material baseMaterial;
	[SerializeField]
	private Texture defaultTexture;
	[SerializeField]
	private List<Renderer> meshes;
	private Material currentMaterial;
	public void Init(int[] equipedList){
		// When no renderers are assigned in the inspector, this collects every child renderer
		// whose shared material is the base material, inactive ones included.
		if (meshes == null || meshes.Count == 0)
		{
			meshes = new List<Renderer>();
			Renderer[] componentsInChildren = GetComponentsInChildren<Renderer>(true);
			for (int i = 0; i < componentsInChildren.Length; i++)
			{
				if (componentsInChildren[i].sharedMaterial == baseMaterial)
				{
					meshes.Add(componentsInChildren[i]);
				}
			}
		}
		// A fresh copy per call keeps this tank's textures off the base material and off other
		// tanks.
		currentMaterial = new Material(baseMaterial);
		if (WorldController.WorldLight != null)
		{
			currentMaterial.SetVector("_LightDirection", -WorldController.WorldLight.transform.forward);
		}
		else
		{
			currentMaterial.SetVector("_LightDirection", -Object.FindObjectOfType<Light>().transform.forward);
		}
		for (int j = 0; j < meshes.Count; j++)
		{
			meshes[j].sharedMaterial = currentMaterial;
		}
		Refresh(equipedList);
	}
	public void Refresh(int[] equipedList)
	{
		// Slot 0 is camouflage and slots 1 and 2 are decals; -1 selects the tutorial camouflage.
		// For example, {5, 3} sets camouflage 5 if listed, sets decal 3 as the first decal and
		// clears the second.
		if (equipedList.Length > 0 && equipedList[0] == -1)
		{
			currentMaterial.SetTexture("_CamoTex", CamouflageList.TutorialCamouflage);
		}
		else
		{
			currentMaterial.SetTexture("_CamoTex", (equipedList.Length <= 0 || equipedList[0] == 0 || !CamouflageList.Camouflages.ContainsKey(equipedList[0])) ? defaultTexture : CamouflageList.Camouflages[equipedList[0]].Texture);
		}
		currentMaterial.SetTexture("_Decal0Tex", (equipedList.Length <= 1 || !DecalsList.Decals.ContainsKey(equipedList[1])) ? null : DecalsList.Decals[equipedList[1]].Texture);
		currentMaterial.SetTexture("_Decal1Tex", (equipedList.Length <= 2 || !DecalsList.Decals.ContainsKey(equipedList[2])) ? null : DecalsList.Decals[equipedList[2]].Texture);
	}
	[ContextMenu("SetLight")]
	private void SetLight()
	{
		baseMaterial.SetVector("_LightDirection", -Object.FindObjectOfType<Light>().transform.forward);
	}
	public bool IsVisible()
	{
		// With no renderers to test, the tank counts as visible.
		if (meshes == null || meshes.Count == 0)
		{
			return true;
		}
		for (int i = 0; i < meshes.Count; i++)
		{
			if (meshes[i].isVisible)
			{
				return true;
			}
		}
		return false;
	}
}

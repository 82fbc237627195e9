/*
 * Tells the player an update is available, using a single window created on the first ShowStatic
 * call from the scene or a Resources prefab. The locked flag picks the message key and hides or
 * shows the continue button, and ToMarket opens the store page.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpdateAvaible : MonoBehaviour
{
	[SerializeField] Text message = null;
	[SerializeField] GameObject continueButton = null;

	static UpdateAvaible instance = null;

	IElementAnimator animator;

	static void GenerateWindow()
	{
		if(instance != null)
			return;

		instance = FindObjectOfType<UpdateAvaible>();
		if(instance == null)
		{
			GameObject prefab = Instantiate(Resources.Load("Prefab/Hungar/UpdateAvaible")) as GameObject;
			instance = prefab.GetComponentInChildren<UpdateAvaible>(true);
		}
		instance.animator = instance.GetComponent<IElementAnimator>();
		if(instance.animator != null)
			instance.animator.Init(false);
	}
	public static void ShowStatic(bool locked)
	{
		GenerateWindow();
		instance.Show(locked);
	}
	public void Show(bool locked)
	{
		// Locked uses update_avaible_message with no continue button; unlocked uses the _continue
		// key and shows the button.
		message.text = Localizator.s(locked ? "update_avaible_message" : "update_avaible_message_continue");
		continueButton.SetActive(!locked);

		if(animator != null)
		{	
			animator.Show();
		}
		else
		{
			gameObject.SetActive(true);
		}
	}
	public void ToMarket()
	{
		Application.OpenURL("market://details?id=com.cytetix.tank.arena");
	}
	public void Hide()
	{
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

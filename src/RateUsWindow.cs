/*
 * Asks the player to rate the app, once. ShowStatic does nothing when the RateUs save key exists,
 * and both answers write that key before logging the choice. The window registers itself in Awake
 * and starts hidden; otherwise it is found in the scene or loaded from a Resources prefab.
 * isActive records whether it was last shown or hidden.
 */
using UnityEngine;
using UnityEngine.UI;

public class RateUsWindow : MonoBehaviour
{
	private static RateUsWindow _instance;

	public Text HeadText;
	public Text MessageText;
	public Transform Window;

	public bool isActive { get; private set; }
	
	private IElementAnimator animator;

	private void Awake()
	{
		// Registering here lets ShowStatic skip GenerateWindow when the window already exists.
		_instance = this;

		Hide();
	}

	public static void ShowStatic()
	{
		if(Dordevel.SavePrefs.HasKey("RateUs"))
			return;

		if(_instance == null)
			GenerateWindow();
		
		_instance.Show();
	}
	
	private static void GenerateWindow()
	{
		_instance = FindObjectOfType<RateUsWindow>();
		if(_instance == null)
		{
			GameObject prefab = Instantiate(Resources.Load("Prefab/RateUsWindow")) as GameObject;
			_instance = prefab.GetComponentInChildren<RateUsWindow>(true);
		}

		// The animator is looked up only while it is unset, so repeated GenerateWindow calls do
		// not run Init again.
		if(_instance.animator == null)
		{
			_instance.animator = _instance.GetComponent<IElementAnimator>();
			if(_instance.animator != null)
				_instance.animator.Init(false);
		}
	}

	public void Show()
	{
		isActive = true;

		// The message joins two localized strings with a line break.
		MessageText.text = Localizator.s("RateusTitle") + '\n' + Localizator.s("RateusTitle2");

		if(_instance.animator != null)
		{
			_instance.animator.Show();
		}
		else
		{
      gameObject.SetActive(true);
		}
	}

	public void Hide()
	{
		isActive = false;

		// Uses the registered instance's animator; if none is set, the window is deactivated
		// instead.
		if(_instance.animator != null)
		{
			_instance.animator.Hide(null);
		}
		else
		{
			gameObject.SetActive(false);
		}
  }

	public void RateUs()
	{
		Application.OpenURL("market://details?id=com.cytetix.tank.arena");
		
	  Hide();

    Dordevel.SavePrefs.SetInt("RateUs", 1);

		Amplitude.Instance.logEvent("rate_us_show", new System.Collections.Generic.Dictionary<string, object>()
		{{ "result", "yes" }});
	}

	public void NoRate()
	{
	  Hide();
		
		Dordevel.SavePrefs.SetInt("RateUs", 0);

		Amplitude.Instance.logEvent("rate_us_show", new System.Collections.Generic.Dictionary<string, object>()
		{{ "result", "no" }});
	}

	void OnDestroy()
	{
		_instance = null;
	}
}

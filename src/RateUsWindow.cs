using UnityEngine;
using UnityEngine.UI;

public class RateUsWindow : MonoBehaviour
{
	private static RateUsWindow _instantiate;

	public Text HeadText;
	public Text MessageText;
	public Transform Window;

	public bool isActive { get; private set; }
	
	private IElementAnimator animator;

	private void Awake()
	{
		_instantiate = this;

		Hide();
	}

	public static void ShowStatic()
	{
		if(Dordevel.SavePrefs.HasKey("RateUs"))
			return;

		if(_instantiate == null)
			GenerateWindow();
		
		_instantiate.Show();
	}
	
	private static void GenerateWindow()
	{
		_instantiate = FindObjectOfType<RateUsWindow>();
		if(_instantiate == null)
		{
			GameObject prefab = Instantiate(Resources.Load("Prefab/RateUsWindow")) as GameObject;
			_instantiate = prefab.GetComponentInChildren<RateUsWindow>(true);
		}

		if(_instantiate.animator == null)
		{
			_instantiate.animator = _instantiate.GetComponent<IElementAnimator>();
			if(_instantiate.animator != null)
				_instantiate.animator.Init(false);
		}
	}

	public void Show()
	{
		isActive = true;

		MessageText.text = Localizator.s("RateusTitle") + '\n' + Localizator.s("RateusTitle2");

		if(_instantiate.animator != null)
		{
			_instantiate.animator.Show();
		}
		else
		{
      gameObject.SetActive(true);
		}
	}

	public void Hide()
	{
		isActive = false;

		if(_instantiate.animator != null)
		{
			_instantiate.animator.Hide(null);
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
		_instantiate = null;
	}
}

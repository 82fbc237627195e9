/*
 * Shows a one-time "what's new" window for the version string stored under the NewInUpdate
 * PlayerPrefs key, with a localized title and a message chosen by language. Show stores that
 * version once it gets past the tutorial check, so the window opens at most once for that value.
 * Players still in the tutorial are marked as having seen it without being shown it.
 */
using UnityEngine;
using UnityEngine.UI;

public class NewInUpdateWindow : MonoBehaviour
{
	private static NewInUpdateWindow _instance;

  public Text Title;
  public Text Message;

	private IElementAnimator _animator;

	private static void GenerateWindow()
	{
		_instance = FindObjectOfType<NewInUpdateWindow>();
		if(_instance == null)
		{
			GameObject prefab = Instantiate(Resources.Load("Prefab/Hungar/NewInUpdateWindow")) as GameObject;
			_instance = prefab.GetComponentInChildren<NewInUpdateWindow>(true);
		}
		_instance._animator = _instance.GetComponent<IElementAnimator>();
		if(_instance._animator != null)
			_instance._animator.Init(false);
	}

	public static void Show()
	{
    int tutorialStep = HungarTutorial.GetStep();
    // Players below the last tutorial step get the version recorded and skip the window.
    if (tutorialStep < HungarTutorial.LastStep)
    {
      PlayerPrefs.SetString("NewInUpdate", "1.2.2");
      return;
    }

    if (PlayerPrefs.GetString("NewInUpdate", string.Empty) == "1.2.2")
			return;
        
    if(_instance == null)
			GenerateWindow();

    _instance.Title.text = Localizator.s("NewInUpdate_title") + " 1.2.2";

    _instance.Message.text = Localizator.GetLanguage() == SystemLanguage.Russian ? "Что нового:\n- Добавлены кланы" : "What’s new:\n- Clans added";        

		if(_instance._animator != null)
		{
			_instance._animator.Show();
		}
		else
		{
			_instance.gameObject.SetActive(true);
		}
        
		PlayerPrefs.SetString("NewInUpdate", "1.2.2");
    Amplitude.Instance.logEvent("version_window_opened", new System.Collections.Generic.Dictionary<string, object>()
    {
      { "version", "1.2.2" },
    });
	}

	public void Hide()
	{
		if(_animator != null)
		{
			_animator.Hide(null);
		}
		else
		{
			gameObject.SetActive(false);
		}
	}

	private void OnDestroy()
	{
		// Clearing the static field makes the next Show find or build the window again.
		_instance = null;
	}
}

/*
 * Shows a warning window and plays a warning sound. The window is found in the scene or loaded
 * from a Resources prefab on the first Show, and it is hidden through the element animator when
 * one is present, otherwise by deactivating the GameObject.
 */
using UnityEngine;

public class NotAwaibleWindow : MonoBehaviour
{
	private static NotAwaibleWindow _instance;

	private IElementAnimator _animator;

	private static void GenerateWindow()
	{
		_instance = FindObjectOfType<NotAwaibleWindow>();
		if(_instance == null)
		{
			GameObject prefab = Instantiate(Resources.Load("Prefab/Hungar/NotAwaibleWindow")) as GameObject;
			_instance = prefab.GetComponentInChildren<NotAwaibleWindow>(true);
		}
		_instance._animator = _instance.GetComponent<IElementAnimator>();
		if(_instance._animator != null)
			_instance._animator.Init(false);
	}

	public static void Show()
	{
		if(_instance == null)
			GenerateWindow();

		if(_instance._animator != null)
		{
			_instance._animator.Show();
		}
		else
		{
      _instance.gameObject.SetActive(true);
		}
		Dordevel.SoundManager.Play("WarningWindowShow");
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
		// Lets the next Show rebuild the window after this object is destroyed.
		_instance = null;
	}
}

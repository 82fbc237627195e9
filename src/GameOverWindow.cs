/*
 * Runs one game-over dialog through static calls. Show finds or creates the window, pauses the
 * game by setting the time scale to zero, fills in the texts, and wires and lays out the two
 * buttons. Hide deactivates the window and restores normal time. Awake records the buttons'
 * designed positions so Show can restore them after it has centered one.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class GameOverWindow : MonoBehaviour
{
	/// <summary>
	/// Set by Awake or GenerateWindow and cleared in OnDestroy, so the next Show searches for or
	/// spawns a fresh window.
	/// </summary>
	private static GameOverWindow instance;

	public Text HeadText;

	public Text MessageText;

	public Text ButtonMessageText;

	public Button RightButton;

	public Button LeftButton;

	public Text RightButtonText;

	public Text LeftButtonText;

	private Vector3 _leftButtonPosition;

	private Vector3 _rightButtonPosition;

	private void Awake()
	{
		instance = this;
		_leftButtonPosition = LeftButton.transform.localPosition;
		_rightButtonPosition = RightButton.transform.localPosition;
	}

	private static void CheckInstance()
	{
		if (instance == null)
		{
			GenerateWindow();
		}
	}

	private static void GenerateWindow()
	{
		// Reuses a window already in the scene before loading the prefab. FindObjectOfType only
		// finds active objects.
		instance = Object.FindObjectOfType<GameOverWindow>();
		if (instance == null)
		{
			instance = Object.Instantiate(Resources.Load("Prefab/Game/Windows/GameOverWindow") as GameObject).GetComponent<GameOverWindow>();
		}
	}

	public static void Show(string message, string buttonMessage, UnityAction rightButtonAction, string rightButtonText, UnityAction leftButtonAction, string leftButtonText)
	{
		CheckInstance();
		Time.timeScale = 0f;
		instance.HeadText.text = "Game Over".ToUpper();
		instance.MessageText.text = message;
		instance.ButtonMessageText.text = buttonMessage;
		// Clearing first stops actions from earlier Show calls from firing again.
		instance.RightButton.onClick.RemoveAllListeners();
		instance.RightButton.onClick.AddListener(rightButtonAction);
		instance.RightButtonText.text = rightButtonText;
		instance.LeftButton.onClick.RemoveAllListeners();
		instance.LeftButton.onClick.AddListener(leftButtonAction);
		instance.LeftButtonText.text = leftButtonText;
		if (rightButtonAction != null && leftButtonAction != null)
		{
			instance.RightButton.gameObject.SetActive(true);
			instance.RightButton.transform.localPosition = instance._rightButtonPosition;
			instance.LeftButton.gameObject.SetActive(true);
			instance.LeftButton.transform.localPosition = instance._leftButtonPosition;
		}
		else if (rightButtonAction == null)
		{
			Vector3 localPosition = instance._leftButtonPosition;
			localPosition.x = 0f;
			instance.LeftButton.transform.localPosition = localPosition;
			instance.LeftButton.gameObject.SetActive(true);
			instance.RightButton.gameObject.SetActive(false);
		}
		else
		{
			Vector3 localPosition2 = instance._rightButtonPosition;
			localPosition2.x = 0f;
			instance.RightButton.transform.localPosition = localPosition2;
			instance.LeftButton.gameObject.SetActive(false);
			instance.RightButton.gameObject.SetActive(true);
		}
		instance.gameObject.SetActive(true);
	}

	public static void Hide()
	{
		instance.gameObject.SetActive(false);
		// Undoes the pause that Show applied.
		Time.timeScale = 1f;
	}

	private void OnDestroy()
	{
		instance = null;
	}
}

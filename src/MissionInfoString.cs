/*
 * Shows a line of text with an optional tinted icon, and hides the whole row on demand.
 */
using UnityEngine;
using UnityEngine.UI;

public class MissionInfoString : MonoBehaviour
{
	public Image Icon;
	public Text Text;	

	public void Show (string text, Sprite icon = null, Color color = new Color())
	{
		Text.text = text;
		if (icon != null)
		{
			Icon.sprite = icon;
			Icon.gameObject.SetActive(true);
			// A default (all-zero) colour is treated as "no tint" and shown white.
			Icon.color = color == new Color() ? Color.white : color;
		}
		else
		{
			Icon.gameObject.SetActive(false);
		}
		gameObject.SetActive(true);
	}

	public void Hide ()
	{
		gameObject.SetActive(false);
	}
}

/*
 * Holds the icon, name and count texts of one level-up bonus entry.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelUpBonusField : MonoBehaviour 
{
	public Image Icon;
	public Text Name;
	public Text Count;
}

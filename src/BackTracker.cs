/*
 * On each release of Escape (the back key), raises the static event, then messages this
 * GameObject's components.
 */
using UnityEngine;
using System;

public class BackTracker : MonoBehaviour
{
	public static event Action OnBackClick;
	
	void Update()
	{
		if (Input.GetKeyUp(KeyCode.Escape))
		{
			if(OnBackClick != null)
				OnBackClick();
			SendMessage("OnBackClick");
		}
	}
}

/*
 * Debug readout refreshed every second with the native current time, the boot time, their
 * difference, and the time since the value saved at the last pause.
 */
using UnityEngine;

public class TextUpdater : MonoBehaviour {
	private long lastLaunch;
	// Use this for initialization
	void Start () {
				// With no saved value the current time is used, so SinceLast starts near zero.
				// long.Parse throws on a malformed entry.
				string last = PlayerPrefs.GetString ("lastTime", Dordevel.Timer.Instance.GetCurrentTime ().ToString ());
				lastLaunch = long.Parse (last);
				InvokeRepeating ("CheckTime", 0, 1);
		
	}
	
	void CheckTime () {
		long current = Dordevel.Timer.Instance.GetCurrentTime ();
		long boot = Dordevel.Timer.Instance.GetBootTime ();
		GetComponent<UnityEngine.UI.Text> ().text = current.ToString () + "\n" + boot.ToString () + "\n" + (boot - current).ToString () + "\nSinceLast: " + (current - lastLaunch).ToString ();
				
	}

	void OnApplicationPause(bool pauseStatus) {
				if (pauseStatus) {
						PlayerPrefs.SetString ("lastTime", Dordevel.Timer.Instance.GetCurrentTime ().ToString ());
						PlayerPrefs.Save ();
				}
		}
}

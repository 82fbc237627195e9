/*
 * Counts down a match on wall-clock time (realtimeSinceStartup), so pausing via timeScale does not
 * stop it. Every 0.1 s it writes the remaining minutes and seconds, and it calls the end callback
 * once time is up. Calling StartTimer again stops the running countdown and starts a new one.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class LevelTimer : MonoBehaviour
{
	public Text Minutes;
	public Text Seconds;
	public Text Seporate;

	Action _onTimerEnd;

	float _time;

	Coroutine _timerCoroutine;

	float _startTime;

	public float TimeLeft
	{
		get { return _time - (Time.realtimeSinceStartup - _startTime); }
	}

	public void StartTimer(float time, Action onTimerEnd)
	{
		_time = time;		
		_onTimerEnd = onTimerEnd;

		Debug.Log("starttimer");
		if (_timerCoroutine != null)
		{
			StopCoroutine(_timerCoroutine);
		}
		_timerCoroutine = StartCoroutine(TimerCoroutine());
	}

	IEnumerator TimerCoroutine()
	{
		WaitForSeconds delay = new WaitForSeconds(0.1f);			

		// The start time is recorded when the coroutine begins, and TimeLeft measures from it.
		_startTime = Time.realtimeSinceStartup;

		while (_time > Time.realtimeSinceStartup - _startTime)
		{									
			int avaible = (int)(TimeLeft);

            Debug.Log("LevelTimer timeleft: " + avaible);

            if (avaible < 0)
                avaible = 0;

			// No zero padding: 125 s shows "2" and "5". The separator is ":" on even seconds and
			// blank on odd ones, so it blinks; at 125 it is blank.
			Minutes.text = (avaible / 60).ToString();
			Seconds.text = (avaible % 60).ToString();
			Seporate.text = avaible % 2 == 0 ? ":" : " ";

			yield return delay;
		}

        Debug.Log("LevelTimer end");

        if (_onTimerEnd != null)
			_onTimerEnd();
	}
}

/*
 * Wraps native Android timer classes behind a lazily created singleton. The first access to
 * Instance fetches the current Unity activity and starts the native timer service. The time
 * getters reuse that activity and load the receiver class on their first use.
 */
using UnityEngine;

namespace Dordevel
{
	public class Timer
	{
		private AndroidJavaClass _timerReceiver;

		AndroidJavaObject _currentActivity;

		static Timer _instance = null;

		public static Timer Instance 
		{
			get
			{
				if (_instance == null)
				{
					_instance = new Timer();
				}
				return _instance;
			}
		}
		
		private Timer ()
		{
			AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			_currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");


			AndroidJavaClass timerService = new AndroidJavaClass("com.dordevel.library.timer.TimerService");
			timerService.CallStatic("StartService", _currentActivity);

		}
		
		public long GetCurrentTime()
		{
			if (_timerReceiver == null)
			{
				_timerReceiver = new AndroidJavaClass("com.dordevel.library.timer.TimerReceiver");
			}
			return _timerReceiver.CallStatic<long>("GetTime", _currentActivity);
		}
		
		public long GetBootTime()
		{
			if (_timerReceiver == null)
			{
				_timerReceiver = new AndroidJavaClass("com.dordevel.library.timer.TimerReceiver");
			}
			// Unlike GetCurrentTime, this call passes no activity.
			return _timerReceiver.CallStatic<long>("GetSystemTime");
		}
	}
}

/*
 * Drives a tank's engine sound from its movement input through three states (stay, rotate and
 * move), using two AudioSources that swap roles on each state change plus a third for transition
 * sounds. Refresh turns the move vector into one intensity value, picks a state with hysteresis,
 * and sets the volume and pitch of the current source. A state change starts a timer-driven
 * crossfade, and no further change is taken until that timer ends. Init must run before Refresh or
 * TurnOff, and TurnOff fades out all three sources.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;
using Dordevel;

public class TankSoundManager : MonoBehaviour
{
	private enum SoundState
	{
		Stay,
		Rotate,
		Move
	}
	/// <summary>
	/// Applied once in Awake to every SoundParams volume, so inspector volumes play at 60 percent;
	/// ChangeSoundChangeKoef also uses it as a threshold.
	/// </summary>
	private const float SOUND_MULTIPLIER = 0.6f;

	/// <summary>
	/// These four limits apply to the CalcSoundStateKoef value; the gaps between them (0.3 against
	/// 0.4, and 1.0 against 1.1) give CalcSoundState its hysteresis.
	/// </summary>
	private const float STAY_MAX = 0.4f;
	private const float ROTATE_MIN = 0.3f;
	private const float ROTATE_MAX = 1.1f;
	private const float MOVE_MIN = 1f;
	/// <summary>
	/// Crossfade length in seconds given to the change timer; Refresh ignores new states while that
	/// timer runs.
	/// </summary>
	private const float CHANGE_TIME = 3f;

	public SoundParams StaySound;
	public SoundParams RotateSound;
	public SoundParams MoveSound;
	public SoundParams DropSound;
	public SoundParams UpSound;

	public AudioSource CurrentSource;
	public AudioSource LastSource;
	public AudioSource ChangeSource;

	SoundParams _currentSound;
	SoundParams _lastSound;
	SoundParams _changeSound;

	SoundState _currentState;

	Timer _changeTimer;

	/// <summary>
	/// Driven from 0 toward 1 by the change timer and reset to 0 when the timer completes.
	/// </summary>
	float _soundChangeKoef;
	float _lastSoundVolume;
	float _globalVolume;

	private Timer[] _soundOffTimers;

	/// <summary>
	/// Awake runs once per instance, so repeated Init calls do not compound the scaling.
	/// </summary>
	void Awake()
	{
		StaySound.MinVolume		*= SOUND_MULTIPLIER;
		StaySound.MaxVolume		*= SOUND_MULTIPLIER;
		RotateSound.MinVolume	*= SOUND_MULTIPLIER;
		RotateSound.MaxVolume	*= SOUND_MULTIPLIER;
		MoveSound.MinVolume		*= SOUND_MULTIPLIER;
		MoveSound.MaxVolume		*= SOUND_MULTIPLIER;
		DropSound.MinVolume		*= SOUND_MULTIPLIER;
		DropSound.MaxVolume		*= SOUND_MULTIPLIER;
		UpSound.MinVolume		*= SOUND_MULTIPLIER;
		UpSound.MaxVolume		*= SOUND_MULTIPLIER;
	}

	/// <summary>
	/// Restarts on the stay clip at zero volume so Refresh can raise it; _lastSound and
	/// _changeSound are only starting values that ChangeState replaces.
	/// </summary>
	public void Init()
	{
		CurrentSource.clip = SoundList.GetClip(StaySound.Name);
		CurrentSource.Play();
		CurrentSource.volume = 0;

		LastSource.Stop();
		ChangeSource.Stop();

		_currentState = SoundState.Stay;
		_soundChangeKoef = 0;

		_currentSound = StaySound;
		_lastSound = RotateSound;
		_changeSound = DropSound;

		_globalVolume = SoundManager.GetSoundLevel();

		// One slot per AudioSource for TurnOff's fade timers, kept so that OnDestroy can stop
		// them.
		_soundOffTimers = new Timer[3];
	}

	public void Refresh(Vector2 moveVector)
	{
		_globalVolume = SoundManager.GetSoundLevel();

		// For example, a move vector of (0.2, 0.1) gives 0.2 + 0.3 = 0.5, which is enough to leave
		// Stay.
		float koef = CalcSoundStateKoef(moveVector);
		SoundState newState = CalcSoundState(koef, _currentState);
		if (newState != _currentState)
		{
			// A new state is taken only when no crossfade is running; otherwise the request is
			// dropped and evaluated again on the next Refresh.
			if (_changeTimer == null || !_changeTimer.isActive)
			{
				ChangeState(_currentState, newState);
				_currentState = newState;
			}
		}

		float volumeKoef = CalcSoundVolumeKoef(_currentState, _currentSound, koef);
		// Interpolates from MinVolume to MaxVolume by volumeKoef, then scales by one minus
		// _soundChangeKoef and by the global level; min 0.2, max 0.6, volumeKoef 0.5, change koef
		// 0 and level 1 give 0.4.
		CurrentSource.volume = (_currentSound.MinVolume + (_currentSound.MaxVolume - _currentSound.MinVolume) * volumeKoef) * (1-_soundChangeKoef) * _globalVolume;
		CurrentSource.pitch = _currentSound.MinPitch + (_currentSound.MaxPitch - _currentSound.MinPitch) * volumeKoef;
	}
	
	public void TurnOff()
	{
		_soundOffTimers[0] = SoundOff(CurrentSource);
		_soundOffTimers[1] = SoundOff(LastSource);
		_soundOffTimers[2] = SoundOff(ChangeSource);
	}

	void OnDestroy()
	{
		if (_changeTimer != null)
		{
			_changeTimer.Stop();
		}
		if (_soundOffTimers != null)
		{
			for (int i = 0; i < _soundOffTimers.Length; i++)
			{
				if(_soundOffTimers[i] != null)
				{
					_soundOffTimers[i].Stop();
				}
			}
		}
	}

	/// <summary>
	/// The volume is captured at call time; the timer's tick callback multiplies it by the time
	/// value, and source.Stop is passed as the one-second timer's end action.
	/// </summary>
	Timer SoundOff(AudioSource source)
	{
		float volume = source.volume;
		return Timer.StartTimer(1f, source.Stop, false, time => { source.volume = time * volume; }, 0);
	}

	/// <summary>
	/// Maps the intensity onto 0..1 within the state's band; Rotate at 0.7 gives (0.7 - 0.3) / 0.8
	/// = 0.5. Move has no upper clamp here, so 3 gives 1 and 4 gives 1.5.
	/// </summary>
	float CalcSoundVolumeKoef(SoundState state, SoundParams soundParams, float soundKoef)
	{
		switch (state)
		{
			case SoundState.Stay:
				if (soundKoef > STAY_MAX)
					return 1;
				return soundKoef / STAY_MAX;
			case SoundState.Rotate:
				if (soundKoef < ROTATE_MIN)
					return 0;
				if (soundKoef > ROTATE_MAX)
					return 1;
				return (soundKoef - ROTATE_MIN) / (ROTATE_MAX - ROTATE_MIN);
			case SoundState.Move:
				if (soundKoef < MOVE_MIN)
					return 0;
				return (soundKoef - MOVE_MIN) / 2f;
			default:
				return 0;
		}
	}

	float CalcSoundStateKoef(Vector2 moveVector)
	{
		// The y axis counts three times as much as x, so both axes at full give 4.
		float koef = Mathf.Abs(moveVector.x) + Mathf.Abs(moveVector.y) * 3;

		return koef;
	}

	/// <summary>
	/// Thresholds depend on the current state, so the state does not flicker at a boundary: Stay
	/// becomes Rotate only at 0.4, but Rotate returns to Stay only below 0.3. Likewise, Rotate
	/// becomes Move at 1.1, but Move drops back only below 1.0.
	/// </summary>
	SoundState CalcSoundState(float koef, SoundState currentState)
	{
		switch (currentState)
		{
			case SoundState.Stay:
				if (koef < STAY_MAX)
					return SoundState.Stay;
				if (koef < ROTATE_MAX)
					return SoundState.Rotate;
				return SoundState.Move;
			case SoundState.Rotate:
				if (koef < ROTATE_MIN)
					return SoundState.Stay;
				if (koef < ROTATE_MAX)
					return SoundState.Rotate;
				return SoundState.Move;
			case SoundState.Move:
				if (koef < ROTATE_MIN)
					return SoundState.Stay;
				if (koef < MOVE_MIN)
					return SoundState.Rotate;
				return SoundState.Move;
		}
		return SoundState.Stay;
	}

	/// <summary>
	/// Swaps the two sources so the old sound keeps playing on LastSource while the new clip starts
	/// silent on the other source. The old volume is recorded for ChangeSoundChangeKoef.
	/// </summary>
	void ChangeState(SoundState from, SoundState to)
	{
		AudioSource temp = LastSource;
		LastSource = CurrentSource;
		_lastSound = _currentSound;
		_lastSoundVolume = LastSource.volume;

		CurrentSource = temp;
		CurrentSource.clip = GetAudioClip(to);
		CurrentSource.volume = 0f;
		CurrentSource.Play();

		_changeTimer = Timer.StartTimer(
			CHANGE_TIME,
			() =>
			{
				// When the change timer ends, it silences the outgoing and transition sources and
				// clears the factor so Refresh uses full volume again.
				LastSource.Stop();
				ChangeSource.Stop();
				_soundChangeKoef = 0;
			},
			false,
			time => { ChangeSoundChangeKoef(time / CHANGE_TIME); });

		if (from == SoundState.Move || to == SoundState.Move)
		{
			// Leaving Move plays DropSound and entering Move plays UpSound; changes between Stay
			// and Rotate play no transition sound.
			_changeSound = from == SoundState.Move ? DropSound : UpSound;
			ChangeSource.clip = SoundList.GetClip(_changeSound.Name);
			ChangeSource.volume = 0;
			ChangeSource.pitch = _changeSound.MinPitch;
			ChangeSource.Play();
		}
	}

	/// <summary>
	/// While a transition sound plays, its volume ramps up to MinVolume by koef 0.4, holds until
	/// 0.6, then falls to 0 at 1; for example, koef 0.8 gives 0.2 * 2.5 = 0.5 of MinVolume.
	/// </summary>
	void ChangeSoundChangeKoef(float koef)
	{
		_soundChangeKoef = koef;
		if (ChangeSource.isPlaying)
		{
			LastSource.volume = _lastSoundVolume * (koef - SOUND_MULTIPLIER) * 2.5f * _globalVolume;
			if (koef > 0.6)
			{
				ChangeSource.volume = (1 - koef) * 2.5f * _changeSound.MinVolume * _globalVolume;
			}
			else if (koef < STAY_MAX)
			{
				ChangeSource.volume = koef * 2.5f * _changeSound.MinVolume * _globalVolume;
			}
			else
			{
				ChangeSource.volume = _changeSound.MinVolume * _globalVolume;
			}
		}
		else
		{
			// With no transition sound, LastSource volume is simply _lastSoundVolume times koef
			// times the global level.
			LastSource.volume = _lastSoundVolume * koef * _globalVolume;
		}

	}

	/// <summary>
	/// Any unexpected state falls back to the stay clip.
	/// </summary>
	AudioClip GetAudioClip(SoundState state)
	{
		switch (state)
		{
			case SoundState.Stay:
				return SoundList.GetClip(StaySound.Name);
			case SoundState.Rotate:
				return SoundList.GetClip(RotateSound.Name);
			case SoundState.Move:
				return SoundList.GetClip(MoveSound.Name);
			default:
				return SoundList.GetClip(StaySound.Name);
		}
	}

	/// <summary>
	/// Serializable so that each sound's clip name and its volume and pitch ranges can be set in
	/// the inspector; Awake rescales the volumes.
	/// </summary>
	[Serializable]
	public class SoundParams
	{
		public SoundName Name;
		public float MinVolume;
		public float MaxVolume;
		public float MinPitch;
		public float MaxPitch;
	}
}

/*
 * Shows a short-lived pop-up over a world point, with a headline and one entry per reward type.
 * Init must run first: it builds the type-to-field lookup, caches the RectTransform and captures
 * the opaque and transparent headline colours that Show fades between. Show restarts a single
 * DOTween sequence that fades the text and icons in, holds them, fades them out and then
 * deactivates the object. RefreshPosition maps the point to screen space and shrinks the pop-up
 * with its distance from WorldController.PlayerMachine's centre.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;

public class TargetMessageReward : MonoBehaviour
{
	public Text HeadText;
	
	public TargetMessageRewardField[] RewardFields;

	/// <summary>
	/// Static, so every instance shares the FightUI passed by the most recent Init.
	/// </summary>
	private static FightUI _fightUi;
	
	private Sequence _showSequence;

	private Dictionary<PlayerInfo.Param, TargetMessageRewardField> _rewardFieldsDictionary;
	
	private Vector3 _targetPosition;

	private RectTransform _myTransform;

	private Color _showColor, _hideColor;

	private bool _initialized;
	
	public void Init(FightUI fightUi)
	{
		_fightUi = fightUi;
		_rewardFieldsDictionary = new Dictionary<PlayerInfo.Param, TargetMessageRewardField>();
		for (int a = 0; a < RewardFields.Length; a++)
		{
			// Add throws if two fields share a Param, so each reward type may appear only once.
			_rewardFieldsDictionary.Add(RewardFields[a].Param, RewardFields[a]);
		}
		_myTransform = GetComponent<RectTransform>();
		Hide();
		_showColor = HeadText.color;
		_hideColor = HeadText.color;
		_hideColor.a = 0f;
		_initialized = true;
	}

	public void Show(string message, Price[] reward, Vector3 position)
	{
		if (_showSequence != null)
		{
			_showSequence.Kill(false);
		}

		_showSequence = DOTween.Sequence();

		_targetPosition = position;
		RefreshPosition();
		
		HeadText.text = message;
		HeadText.color = _hideColor;
		// The tweened value eases from 0 to 0.5 above the shown point, so the point drifts upward by 0.5.
		_showSequence.Append(DOTween.To(() => 0f, x => _targetPosition.y = position.y + x, 0.5f, 2f));
		_showSequence.Join(DOTween.Sequence().Append(HeadText.DOColor(_showColor, 0.1f)).AppendInterval(1.2f).Append(HeadText.DOColor(_hideColor, 0.7f)));
		for (int a = 0; a < RewardFields.Length; a++)
		{
			RewardFields[a].Object.SetActive(false);
		}
		for (int a = 0; a < reward.Length; a++)
		{
			// Throws if a reward type has no matching field.
			var field = _rewardFieldsDictionary[reward[a].Type];
			field.Text.text = reward[a].Value.ToString("F0");
			field.Text.color = _hideColor;
			field.Icon.color = _hideColor;
			field.Object.SetActive(true);
			_showSequence.Join(DOTween.Sequence().Append(field.Text.DOColor(_showColor, 0.1f)).AppendInterval(1.2f).Append(field.Text.DOColor(_hideColor, 0.7f)));
			_showSequence.Join(DOTween.Sequence().Append(field.Icon.DOColor(Color.white, 0.1f)).AppendInterval(1.2f).Append(field.Icon.DOColor(_hideColor, 0.7f)));
		}

		gameObject.SetActive(true);
		_showSequence.OnComplete(() =>
			                        {
				                        gameObject.SetActive(false);
			                        });
		_showSequence.Play();
	}

	public void Hide()
	{
		if (_showSequence != null)
		{
			_showSequence.Kill(false);
		}
		gameObject.SetActive(false);
	}

	private void RefreshPosition()
	{
		var distance = (WorldController.PlayerMachine.center - _targetPosition).magnitude;
		_myTransform.anchoredPosition = _fightUi.GetScreenPosition(_targetPosition);
		// Example: 500 units away gives 1 - 0.3 * 0.5 = 0.85, and 1000 or more clamps to 0.7.
		var newScale = 1f - (0.3f * (distance / 1000f));
		if (newScale < 0.7f)
		{
			newScale = 0.7f;
		}
		else if (newScale > 1f)
		{
			newScale = 1f;
		}
		_myTransform.localScale = new Vector3(newScale, newScale, newScale);
	}

	private void FixedUpdate()
	{
		if (!_initialized)
		{
			return;
		}
		RefreshPosition();
	}
}

[Serializable]
public class TargetMessageRewardField
{
	public GameObject Object;
	public PlayerInfo.Param Param;
	public Image Icon;
	public Text Text;
}

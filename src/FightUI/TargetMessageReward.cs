/*
 * Floating popup that shows a headline and reward amounts at a world position, rising and fading
 * out over about 2s and then deactivating itself. Init maps each RewardField by its Param and
 * hides the popup, and Show needs that map. After Init, FixedUpdate reprojects the drifting world
 * point to the screen through FightUI.GetScreenPosition each step and scales it by distance from
 * the player.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace FightUI
{
    public class TargetMessageReward : MonoBehaviour
    {
        public Text HeadText;
        public TargetMessageRewardField[] RewardFields;
        
        /// <summary>
        /// Static, so every instance shares the FightUI from whichever Init call ran last.
        /// </summary>
        private static FightUI _fightUi;

        private Sequence _showSequence;

        private Dictionary<PlayerInfo.Param, TargetMessageRewardField> _rewardFieldsDictionary;

        /// <summary>
        /// World point that follows the popup; Show's tween raises its y over time.
        /// </summary>
        private Vector3 _targetPosition;
        private RectTransform _myTransform;

        /// <summary>
        /// Both colours come from the headline's inspector colour; the hide colour has alpha 0.
        /// </summary>
        private Color _showColor;
        private Color _hideColor;

        /// <summary>
        /// Keeps FixedUpdate from positioning the popup before Init has set _myTransform and
        /// _fightUi.
        /// </summary>
        private bool _initialized;

        public void Init(FightUI fightUi)
        {
            _fightUi = fightUi;
            _rewardFieldsDictionary = new Dictionary<PlayerInfo.Param, TargetMessageRewardField>();
            for (var i = 0; i < RewardFields.Length; i++)
            {
                // Dictionary.Add throws on a duplicate Param, so each reward type may appear in
                // only one field.
                _rewardFieldsDictionary.Add(RewardFields[i].Param, RewardFields[i]);
            }

            _myTransform = GetComponent<RectTransform>();

            // Hide runs before the colours are captured; it deactivates the popup and touches only
            // the sequence.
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
                _showSequence.Kill();
            }

            _showSequence = DOTween.Sequence();
            _targetPosition = position;
            RefreshPosition();
            HeadText.text = message;
            HeadText.color = _hideColor;
            // Adds 0 to 0.5 to the start y over 2s, so the popup rises half a unit. The joined
            // fades last 0.1 + 1.2 + 0.7 = 2s, ending together with the rise.
            _showSequence.Append(DOTween.To(() => 0f, x =>
            {
                _targetPosition.y = position.y + x;
            }, 0.5f, 2f));
            _showSequence.Join(DOTween.Sequence()
                .Append(HeadText.DOColor(_showColor, 0.1f))
                .AppendInterval(1.2f)
                .Append(HeadText.DOColor(_hideColor, 0.7f)));

            // Clears the fields from any earlier Show before enabling only the rewarded ones.
            for (var i = 0; i < RewardFields.Length; i++)
            {
                RewardFields[i].Object.SetActive(false);
            }

            for (var i = 0; i < reward.Length; i++)
            {
                // The indexer throws if a reward type has no matching RewardField.
                var field = _rewardFieldsDictionary[reward[i].Type];
                field.Text.text = reward[i].Value.ToString("F0");
                field.Text.color = _hideColor;
                field.Icon.color = _hideColor;
                field.Object.SetActive(true);
                _showSequence.Join(DOTween.Sequence()
                    .Append(field.Text.DOColor(_showColor, 0.1f))
                    .AppendInterval(1.2f)
                    .Append(field.Text.DOColor(_hideColor, 0.7f)));
                // The icon fades to a white tint, so it shows its sprite's own colours rather than
                // the headline colour.
                _showSequence.Join(DOTween.Sequence()
                    .Append(field.Icon.DOColor(Color.white, 0.1f))
                    .AppendInterval(1.2f)
                    .Append(field.Icon.DOColor(_hideColor, 0.7f)));
            }

            gameObject.SetActive(true);
            // The popup deactivates itself once every joined tween has finished.
            _showSequence.OnComplete(() => gameObject.SetActive(false));
            _showSequence.Play();
        }

        public void Hide()
        {
            if (_showSequence != null)
            {
                _showSequence.Kill();
            }
            gameObject.SetActive(false);
        }

        private void RefreshPosition()
        {
            var distance = (WorldController.PlayerMachine.center - _targetPosition).magnitude;
            _myTransform.anchoredPosition = _fightUi.GetScreenPosition(_targetPosition);
            // Scale shrinks by 0.3 per 1000 units and is clamped to 0.7..1; for example, 500 units
            // gives 0.85, and 1000 units or more gives 0.7.
            var scale = 1f - 0.3f* (distance/1000);
            if (scale < 0.7f)
            {
                scale = 0.7f;
            }
            else if (scale > 1f)
            {
                scale = 1f;
            }
           _myTransform.localScale = new Vector3(scale, scale, scale);
            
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
}

/*
 * Animated on-screen marker for one target, drawn from a pool. Init stores the cursor and label
 * colors as the visible state and alpha-zero copies as the hidden state. Show tints the marker by
 * faction and slides and fades the cursors in. Hide fades them out and deactivates the object when
 * the fade ends. Refresh, called each frame while Active, keeps the marker over the target with a
 * size and label that depend on distance.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace FightUI
{
    public class AutotargetSupportElement : MonoBehaviour
    {
        /// <summary>
        /// Refresh shrinks the scale linearly from 1 at distance 0 to 0.4 at MAXDISTANCE, and holds
        /// it within this range.
        /// </summary>
        private const float MAXSIZE = 1f;
        private const float MINSIZE = 0.4f;
        private const float MAXDISTANCE = 1000f;
        /// <summary>
        /// Length in seconds of the show animation; hiding takes half of it.
        /// </summary>
        private const float SHOW_SPEED = 1f;

        public Text Distance;
        public Image[] Cursors;
        public Color EnemyColor;

        public Color FriendColor;

        private RectTransform _myTransform;
        private MapActiveObject _target;

        public bool Active
        {
            get;
            private set;
        }

        static readonly Vector3 SHOW_POSITION = new Vector3(0f, 0f, 0f);
        /// <summary>
        /// Cursors start at this offset from their resting anchor and slide to SHOW_POSITION.
        /// </summary>
        static readonly Vector3 HIDE_POSITION = new Vector3(-30f, 30f, 0f);

        /// <summary>
        /// These are static, so every marker shares the references passed to the latest Init.
        /// </summary>
        private static AutotargetSupport _autotargetSupport;
        private static FightUI _fightUi;

        private Sequence _showSequence;
        private Color _showColor;
        private Color _hideColor;

        private Color _showTextColor;
        private Color _hideTextColor;

        public void Init(AutotargetSupport autotargetSupport, FightUI fightUi)
        {
            _fightUi = fightUi;
            _autotargetSupport = autotargetSupport;
            _myTransform = GetComponent<RectTransform>();

            // The first cursor's alpha becomes the visible alpha; SetFactionColor later replaces
            // only the RGB.
            _showColor = Cursors[0].color;
            _hideColor = Cursors[0].color;
            _hideColor.a = 0f;

            _showTextColor = Distance.color;
            _hideTextColor = Distance.color;
            _hideTextColor.a = 0f;
        }

        public void Show(MapActiveObject target)
        {
            // Kill(false) stops a running fade without completing it, so the callback of a pending
            // Hide never deactivates a marker that is being reused.
            if (_showSequence != null)
            {
                _showSequence.Kill(false);
            }

            _target = target;

            Active = true;

            SetFactionColor(target.faction);

            _showSequence = DOTween.Sequence();
            Distance.color = _hideTextColor;
            // The label fade is appended and each cursor tween is joined, so they all run together
            // for SHOW_SPEED.
            _showSequence.Append(Distance.DOColor(_showTextColor, SHOW_SPEED));
            for (int i = 0; i < Cursors.Length; i++)
            {
                Cursors[i].color = _hideColor;
                Cursors[i].rectTransform.anchoredPosition = HIDE_POSITION;

                _showSequence.Join(Cursors[i].rectTransform.DOAnchorPos(SHOW_POSITION, SHOW_SPEED));
                _showSequence.Join(Cursors[i].DOColor(_showColor, SHOW_SPEED));
            }

            gameObject.SetActive(true);
            _showSequence.Play();
        }

        public void Hide()
        {
            if (_showSequence != null)
            {
                _showSequence.Kill(false);
            }
            _showSequence = DOTween.Sequence();

            for (int i = 0; i < Cursors.Length; i++)
            {
                if (i == 0)
                {
                    _showSequence.Append(Cursors[i].DOColor(_hideColor, SHOW_SPEED / 2));
                }
                else
                {
                    _showSequence.Join(Cursors[i].DOColor(_hideColor, SHOW_SPEED / 2));
                }
            }

            _showSequence.Join(Distance.DOColor(_hideTextColor, SHOW_SPEED / 2));

            // The object is deactivated only once the fade finishes. Active is cleared at once, so
            // Refresh stops moving the marker during the fade.
            _showSequence.OnComplete(() => {
                gameObject.SetActive(false);
            });

            Active = false;
        }

        /// <summary>
        /// Hides with no animation, which is how Init resets pooled markers.
        /// </summary>
        public void InstantHide()
        {
            if (_showSequence != null)
            {
                _showSequence.Kill(false);
            }

            for (int i = 0; i < Cursors.Length; i++)
            {
                Cursors[i].color = _hideColor;
            }
            Distance.color = _hideTextColor;

            gameObject.SetActive(false);

            Active = false;
        }

        public void Refresh()
        {
            if (!Active)
            {
                return;
            }

            var distance = (WorldController.PlayerMachine.center - _target.center).magnitude;
            _myTransform.anchoredPosition = _fightUi.GetScreenPosition(_target.center);
            // For example, 500 m gives 1 − 0.6 × 0.5 = 0.7; past 1000 m the scale stays at 0.4.
            var scale = 1f - 0.6f * (distance / MAXDISTANCE);
            if (scale < MINSIZE)
            {
                scale = MINSIZE;
            }
            else if (scale > MAXSIZE)
            {
                scale = MAXSIZE;
            }
            _myTransform.localScale = new Vector3(scale, scale, scale);
            Distance.text = distance.ToString("F0") + " m";
            // The label is counter-scaled, to about 1.43 at a scale of 0.7, so its text keeps the
            // same on-screen size while the marker shrinks.
            var inverseScale = 1f/scale;
            Distance.transform.localScale = new Vector3(inverseScale, inverseScale, inverseScale);
        }

        /// <summary>
        /// Any faction other than Friend gets the enemy color. Only RGB is copied, so the alpha
        /// values set in Init are kept.
        /// </summary>
        private void SetFactionColor (DestroybleObject.Faction faction)
        {
            if (faction == DestroybleObject.Faction.Friend)
            {
                _showColor.r = FriendColor.r;
                _showColor.g = FriendColor.g;
                _showColor.b = FriendColor.b;

                _showTextColor.r = FriendColor.r;
                _showTextColor.g = FriendColor.g;
                _showTextColor.b = FriendColor.b;
            }
            else
            {
                _showColor.r = EnemyColor.r;
                _showColor.g = EnemyColor.g;
                _showColor.b = EnemyColor.b;

                _showTextColor.r = EnemyColor.r;
                _showTextColor.g = EnemyColor.g;
                _showTextColor.b = EnemyColor.b;
            }
        }
    }
}

/*
 * Lock-on frame that follows the player's current auto-target. LateUpdate watches the controller:
 * when the target is lost or the camera zoom is on, it hides the cursors once. When the target
 * changes, it replays the show animation. While a target is held, it places and scales the frame
 * over that target each frame; nothing runs until Init is called.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace FightUI
{
    public class AutotargetSupportLocked : MonoBehaviour
    {
        private const float MAXSIZE = 1f;
        private const float MINSIZE = 0.4f;
        private const float MAXDISTANCE = 1000f;

        /// <summary>
        /// Height in UI units that the cursors drop from when they are shown.
        /// </summary>
        public float CursorMoveDistance = 30f;
        public float CursorShowTime = 1f;

        public Image[] Cursors;

        private Color _showColor;
        private Color _hideColor;

        private AutoTargetController _autoTargetController;
        private TankCameraControll _cameraControll;

        private Sequence _showSequence;
        /// <summary>
        /// Records whether the cursors are shown, so that Hide runs once per loss of target rather
        /// than every frame.
        /// </summary>
        private bool _show;

        private MapActiveObject _currentTarget;

        private RectTransform _myTransform;
        private FightUI _fightUi;

        private bool _initialized;
        public void Init(AutoTargetController autoTargetController, FightUI fightUi, TankCameraControll cameraControll)
        {
            _autoTargetController = autoTargetController;
            _cameraControll = cameraControll;
            _myTransform = GetComponent<RectTransform>();
            _fightUi = fightUi;

            _showColor = Cursors[0].color;
            _hideColor = Cursors[0].color;
            _hideColor.a = 0f;
            for (int i = 0; i < Cursors.Length; i++)
            {
                Cursors[i].color = _hideColor;
            }
            _currentTarget = null;
            _initialized = true;
        }

        public void Show()
        {
            if(_showSequence != null)
            {
                _showSequence.Kill(false);
            }
            _showSequence = DOTween.Sequence();

            for (int i = 0; i < Cursors.Length; i++)
            {
                Cursors[i].color = _hideColor;
                // Each cursor starts CursorMoveDistance above its resting spot and slides down
                // over CursorShowTime, fading in over half that time.
                Cursors[i].rectTransform.anchoredPosition = new Vector3(0,CursorMoveDistance,0);
                if (i == 0)
                {
                    _showSequence.Append(Cursors[i].rectTransform.DOAnchorPosY(0, CursorShowTime));
                }
                else
                {
                    _showSequence.Join(Cursors[i].rectTransform.DOAnchorPosY(0, CursorShowTime));
                }
                _showSequence.Join(Cursors[i].DOColor(_showColor, CursorShowTime/2f));
            }
            _showSequence.Play();
            _show = true;
        }

        /// <summary>
        /// Hides at once by setting alpha to zero; the object stays active.
        /// </summary>
        public void Hide()
        {
            if (_showSequence != null)
            {
                _showSequence.Kill(false);
            }
            for (int i = 0; i < Cursors.Length; i++)
            {
                Cursors[i].color = _hideColor;
            }
            _show = false;
        }

        /// <summary>
        /// LateUpdate runs after every Update in the frame, so it reads the target after
        /// AutotargetSupport.Update has asked the controller to check it.
        /// </summary>
        private void LateUpdate()
        {
            if (!_initialized)
            {
                return;
            }

            if (_autoTargetController.PlayerCurrentTarget == null || _cameraControll.ZoomIsActive)
            {
                if (_show)
                {
                    // Clearing the target means that when the same target returns, or the zoom
                    // ends, it differs from _currentTarget and Show plays again.
                    _currentTarget = null;
                    Hide();
                }
            }
            else
            {
                if (_currentTarget != _autoTargetController.PlayerCurrentTarget)
                {
                    _currentTarget = _autoTargetController.PlayerCurrentTarget;
                    Show();
                }

                var distance = (WorldController.PlayerMachine.center - _currentTarget.center).magnitude;
                _myTransform.anchoredPosition = _fightUi.GetScreenPosition(_currentTarget.center);
                // Uses the same sizing as the markers: 1 up close, shrinking to 0.4 at 1000 m and
                // beyond.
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
            }
        }
    }
}

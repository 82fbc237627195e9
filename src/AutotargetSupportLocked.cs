/*
 * Shows lock-on cursors over the player's current target as reported by the AutoTargetController.
 * Each LateUpdate compares the controller's PlayerCurrentTarget with the remembered one: a new
 * target replays the Show animation. No target, or an active camera zoom, hides the cursors.
 * Otherwise the widget follows the target on screen and scales with distance like the other
 * markers. Until Init runs, LateUpdate does nothing.
 */
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class AutotargetSupportLocked : MonoBehaviour
{
    public Image[] Cursors;

    /// <summary>
    /// Show lifts each cursor this far above its anchor and slides it down to y 0 over
    /// CursorShowTime, while its color fades in over half that time.
    /// </summary>
    public float CursorMoveDistance = 30;
    public float CursorShowTime = 1;

    private const float MAXSIZE = 1.0f;
    private const float MINSIZE = 0.4f;
    private const float MAXDISTANCE = 1000.0f;

    private Color _showColor, _hideColor;

    private AutoTargetController _autoTargetController;
    private TankCameraControll _cameraControll;

    private Sequence _showSequence;
    /// <summary>
    /// Tracks visibility so Hide runs once, not every frame while nothing is locked.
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
        _hideColor.a = 0;

        for (int i = 0; i < Cursors.Length; i++)
        {
            Cursors[i].color = _hideColor;
        }

        // With no remembered target, the first frame that has a target triggers Show.
        _currentTarget = null;
        _initialized = true;
    }

    public void Show()
    {
        if (_showSequence != null)
        {
            _showSequence.Kill();
        }

        _showSequence = DOTween.Sequence();

        for (int i = 0; i < Cursors.Length; i++)
        {
            Cursors[i].color = _hideColor;
            Cursors[i].rectTransform.anchoredPosition = new Vector3(0, CursorMoveDistance, 0);
            if (i == 0)
            {
                // The first cursor is appended and the rest are joined, so all slide in together.
                _showSequence.Append(Cursors[i].rectTransform.DOAnchorPosY(0, CursorShowTime));
            }
            else
            {
                _showSequence.Join(Cursors[i].rectTransform.DOAnchorPosY(0, CursorShowTime));
            }
            _showSequence.Join(Cursors[i].DOColor(_showColor, CursorShowTime / 2));
        }

        _showSequence.Play();

        _show = true;
    }

    public void Hide()
    {
        if (_showSequence != null)
        {
            _showSequence.Kill();
        }

        // Unlike Show, Hide makes the cursors transparent at once with no fade.
        for (int i = 0; i < Cursors.Length; i++)
        {
            Cursors[i].color = _hideColor;
        }

        _show = false;
    }

    /// <summary>
    /// LateUpdate runs after every Update of the frame, so it reads the controller after
    /// AutotargetSupport's target check.
    /// </summary>
    void LateUpdate()
    {
        if(!_initialized) return;

        if (_autoTargetController.PlayerCurrentTarget == null || _cameraControll.ZoomIsActive)
        {
            if (_show)
            {
                // Forgetting the target makes the same enemy replay the Show animation once it is
                // locked again or the zoom ends.
                _currentTarget = null;
                Hide();
            }
        }
        else
        {
            // The animation restarts only on a target change, not every frame.
            if(_currentTarget != _autoTargetController.PlayerCurrentTarget)
            {
                _currentTarget = _autoTargetController.PlayerCurrentTarget;
                Show();
            }

            float distance = (WorldController.PlayerMachine.center - _currentTarget.center).magnitude;

            _myTransform.anchoredPosition = _fightUi.GetScreenPosition(_currentTarget.center);
            
            // Same distance scaling as the other markers; for example, 250 m gives 1 - 0.6 × 0.25
            // = 0.85.
            float scale = 1 - 0.6f * (distance / MAXDISTANCE);
            if (scale < MINSIZE)
            {
                scale = MINSIZE;
            }
            else if (scale > 1)
            {
                scale = 1;
            }

            _myTransform.localScale = new Vector3(scale, scale, scale);
        }
    }
}

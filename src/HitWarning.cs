/*
 * Flashes one of four screen-edge images to show which side a hit came from, relative to the
 * camera. Init kills any running flashes, makes all edges transparent and stores the camera
 * transform, which both ShowHit methods need. Each hit picks at most one edge and restarts that
 * edge's own sequence.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class HitWarning : MonoBehaviour
{

    public Image Top;
    public Image Bottom;
    public Image Left;
    public Image Right;

    private Sequence _topTween;
    private Sequence _bottomTween;
    private Sequence _leftTween;
    private Sequence _rightTween;

    private Color _showColor = Color.white;
    /// <summary>
    /// Same white with zero alpha, so the color tweens change only transparency.
    /// </summary>
    private Color _hideColor = new Color(1, 1, 1, 0);

    private Transform _camera;

    public void Init(Transform cameraTransform)
    {
        if (_topTween != null)
        {
            _topTween.Kill();
        }

        if (_bottomTween != null)
        {
            _bottomTween.Kill();
        }

        if (_leftTween != null)
        {
            _leftTween.Kill();
        }

        if (_rightTween != null)
        {
            _rightTween.Kill();
        }
        Top.color = _hideColor;
        Bottom.color = _hideColor;
        Left.color = _hideColor;
        Right.color = _hideColor;

        _camera = cameraTransform;
    }

    /// <summary>
    /// Fades in over 0.1 s, holds for 0.2 s and fades out over 0.3 s, which is 0.6 s in all.
    /// </summary>
    private Sequence InitSequence(Image target)
    {
        Sequence seq = DOTween.Sequence();

        seq.Append(target.DOColor(_showColor, 0.1f));
        seq.AppendInterval(0.2f);
        seq.Append(target.DOColor(_hideColor, 0.3f));
        seq.Play();

        return seq;
    }

    public void ShowHitByPoint(Vector3 point)
    {
        // The vector runs from the hit point to the camera, which is the form ShowHitByDirection
        // expects.
        ShowHitByDirection(_camera.position - point);
    }

    public void ShowHitByDirection(Vector3 direction)
    {
        // The direction is not normalised, so the ±0.5 thresholds compare against distance times
        // cosine. A hit straight ahead at distance d gives -d, which selects Top. Forward and back
        // are tested first, so diagonal hits show Top or Bottom.
        float top = Vector3.Dot(_camera.forward, direction);
        if (top <= -0.5f)
        {
            if (_topTween != null)
            {
                _topTween.Kill();
            }

            _topTween = InitSequence(Top);
            return;
        }
        if (top > 0.5f)
        {
            if (_bottomTween != null)
            {
                _bottomTween.Kill();
            }

            _bottomTween = InitSequence(Bottom);
            return;
        }

        // A positive value means the camera is to the right of the hit, so the hit came from the
        // left. If neither component reaches 0.5, for example with very close points, no edge
        // flashes.
        float left = Vector3.Dot(_camera.right, direction);
        if (left >= 0.5f)
        {
            if (_leftTween != null)
            {
                _leftTween.Kill();
            }

            _leftTween = InitSequence(Left);
            return;
        }

        if (left <= -0.5f)
        {
            if (_rightTween != null)
            {
                _rightTween.Kill();
            }

            _rightTween = InitSequence(Right);
            return;
        }
    }
}

/*
 * Floating text that rises 5 world units over 2 s from a world point while fading in, holding and
 * fading out, then hides itself. Every frame, Refresh reprojects it to the screen.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

/// <summary>
/// Показывает урон по цели
/// </summary>
public  class TargetDamageElement : MonoBehaviour
{
    Text _text;
    RectTransform _myTransform;
    Sequence _showSequence;
    Vector3 _position;
    float _scale;
    Color _showColor;
    Color _hideColor;
    int _startTextSize;
    /// <summary>
    /// Shake offset in screen units, added after projection.
    /// </summary>
    Vector2 _shaker;
    
    

    public void Init()
    {
        _text = GetComponent<Text>();
        _myTransform = GetComponent<RectTransform>();
        _showColor = _text.color;
        _hideColor = _text.color;
        _hideColor.a = 0;
        _startTextSize = _text.fontSize;
        Hide();
    }


    public void Show(string text, Vector3 position, float scale)
    {
        // Reusing an element kills its running animation so two sequences never drive it at once.
        if (_showSequence != null)
            _showSequence.Kill();

        _text.text = text;
        _text.color = _hideColor;
        _position = position;
        _scale = scale;
        _shaker = Vector2.zero;

        Refresh();
        gameObject.SetActive(true);
        _showSequence = DOTween.Sequence();
        // Only the world Y is tweened; Refresh converts it to the screen each frame.
        _showSequence.Append(DOTween.To((x) => { _position = new Vector3(_position.x, x, _position.z); }, _position.y, _position.y + 5, 2))
            ;
        if (_scale > 1)
        {
            // Shakes only when scale exceeds 1, with strength growing with the excess: scale 1.5
            // gives (15, 5).
            _showSequence.Join(DOTween.Shake(() => { return _shaker; }, (value) => { _shaker = value; }, 1f, new Vector3(30 * (_scale - 1), 10 * (_scale - 1), 0), 15, 90, true));
        }
        
        // The 0.2 s fade-in, 0.9 s hold and 0.9 s fade-out total 2 s, matching the rise.
        _showSequence.Join(DOTween.Sequence().Append(_text.DOColor(_showColor, 0.2f)).AppendInterval(0.9f).Append(_text.DOColor(_hideColor, 0.9f)));
        _showSequence.OnComplete(Hide);
        _showSequence.Play();
    }

    void Refresh()
    { 
        var screenPos = WorldController.FightUi.GetScreenPosition(_position) + _shaker;
        float distance = (WorldController.PlayerMachine.center - _position).magnitude;
        _myTransform.anchoredPosition = screenPos;
        // Shrinks with distance from the player: 0 gives 1, 500 gives 0.85, and 1000 or more gives
        // 0.7.
        var scale = 1 - 0.3f * (distance / 1000f);
        if (scale < 0.7f)
            scale = 0.7f;
        else
        if (scale > 1)
            scale = 0.7f;

        // Font size follows the Show scale, separately from the distance-based transform scale.
        _text.fontSize = (int)(_startTextSize * _scale);
        _myTransform.localScale = new Vector3(scale, scale, scale);
    }

    void Update()
    {
        Refresh();
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}

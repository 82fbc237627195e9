/*
 * Draws the animated marker placed over one enemy: cursor images plus a distance label. Show binds
 * an enemy and plays a DOTween sequence that fades the cursors and text in while the cursors slide
 * from HIDE_POSITION to SHOW_POSITION. Hide fades them out and deactivates the object when the
 * fade ends. Refresh runs only while Active; it moves the marker to the enemy's screen position,
 * scales it by distance and prints the distance.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Serializable so enemy-type and sprite pairs can be filled in from the Unity inspector.
/// </summary>
[System.Serializable]
public class EnemyTypeIcon
{
    public PlayerStatsCounter.EnemyType EnemyType;
    public Sprite Icon;
}

public class AutotargetSupportElement : MonoBehaviour
{
    private const float MAXSIZE = 1.0f;
    private const float MINSIZE = 0.4f;
    private const float MAXDISTANCE = 1000.0f;
    private const float SHOW_SPEED = 1.0f;

    private static readonly Vector3 SHOW_POSITION = new Vector3(0, 0, 0);
    private static readonly Vector3 HIDE_POSITION = new Vector3(-30, 30, 0);

    public bool Active { get; private set; }

    public Text Distance;
    public Image[] Cursors;

    private RectTransform _myTransform;

    private MapActiveObject _target;
    /// <summary>
    /// Static, so the latest Init call on any element sets these for every element.
    /// </summary>
    private static AutotargetSupport _autotargetSupport;
    private static FightUI _fightUi;

    private Sequence _showSequence;
    private Color _showColor, _hideColor;

    private Color _showTextColor, _hideTextColor;

    public void Init(AutotargetSupport autotargetSupport, FightUI fightUi)
    {
        _fightUi = fightUi;
        _autotargetSupport = autotargetSupport;

        _myTransform = GetComponent<RectTransform>();

        // The first cursor's inspector color is the shown color, and the hidden color is the same
        // with alpha 0, so the fades change only transparency; Init must run before Show or Hide.
        _showColor = Cursors[0].color;
        _hideColor = Cursors[0].color;
        _hideColor.a = 0;

        _showTextColor = Distance.color;
        _hideTextColor = Distance.color;
        _hideTextColor.a = 0;
    }

    public void Show(MapActiveObject target)
    {
        // Killing the running sequence keeps a half-finished fade-out from firing its OnComplete
        // and deactivating the object after it has been shown again.
        if (_showSequence != null)
        {
            _showSequence.Kill();
        }

        _target = target;
        Active = true;
        _showSequence = DOTween.Sequence();

        Distance.color = _hideTextColor;
        // Append starts the text fade and each Join below runs alongside it, so the whole show
        // lasts SHOW_SPEED seconds.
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
            _showSequence.Kill();
        }

        _showSequence = DOTween.Sequence();

        for (int i = 0; i < Cursors.Length; i++)
        {
            if (i == 0)
            {
                _showSequence.Append(Cursors[i].DOColor(_hideColor, SHOW_SPEED/2));
            }
            else
            {
                _showSequence.Join(Cursors[i].DOColor(_hideColor, SHOW_SPEED/2));
            }
        }

        _showSequence.Join(Distance.DOColor(_hideTextColor, SHOW_SPEED/2));
        _showSequence.OnComplete(() => gameObject.SetActive(false));
        // Active drops at once, so Refresh stops moving and scaling the marker while it fades out.
        Active = false;
    }

    public void Refresh()
    {
        if (!Active)
        {
            return;
        }

        // World distance to the player's machine, printed below as whole metres with format F0.
        float distance = (WorldController.PlayerMachine.center - _target.center).magnitude;

        _myTransform.anchoredPosition = _fightUi.GetScreenPosition(_target.center);

        // Scale falls linearly by 0.6 over MAXDISTANCE: 0 m gives 1, 500 m gives 0.7 and 1000 m
        // gives 0.4. Anything farther would drop below 0.4 and is clamped to MINSIZE.
        float scale = 1 - 0.6f*(distance/MAXDISTANCE);
        if (scale < MINSIZE)
        {
            scale = MINSIZE;
        }
        else if (scale > 1)
        {
            scale = 1;
        }

        _myTransform.localScale = new Vector3(scale, scale, scale);

        Distance.text = distance.ToString("F0") + " m";

        // The label gets the inverse scale so its size stays constant; at scale 0.4 it is enlarged
        // 2.5 times.
        float revertScale = 1/scale;
        Distance.transform.localScale = new Vector3(revertScale, revertScale, revertScale);
    }
}

/*
 * Shows an enemy's name, region flag, optional skull and health fill, placed over the enemy on
 * screen. AutotargetSupport takes bars from its pool, calls Show with a target and calls Refresh
 * each frame. Update moves the bar to the target's screen position on its own. Hide fades the bar
 * out and deactivates it when the fade ends.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class EnemyHealthBar : MonoBehaviour
{
    public bool Active { get; private set; }

    private const float SHOW_SPEED = 1.0f;
    private const float MAXSIZE = 1.0f;
    private const float MINSIZE = 0.4f;
    private const float MAXDISTANCE = 1000.0f;


    public Image Bar, Flag;
    public Text Name;

    public NameTextField NameText;

    /// <summary>
    /// Static, so the latest Init on any bar sets these for all bars.
    /// </summary>
    private static AutotargetSupport _autotargetSupport;
    private static FightUI _fightUi;

    private Sequence _showSequence;
    private Color _showColor, _hideColor;
    private Color _showColorFlag, _hideColorFlag;
    private RectTransform _myTransform;
    private MapActiveObject _target;
    private Image _skull;

    public void Init(AutotargetSupport autotargetSupport, FightUI fightUi)
    {
        _fightUi = fightUi;
        _autotargetSupport = autotargetSupport;
        _myTransform = GetComponent<RectTransform>();

        _showColor = Bar.color;
        _hideColor = Bar.color;
        _hideColor.a = 0;

        // The flag fades from transparent white to white, so its sprite shows in its own colors.
        _showColorFlag = Color.white;
        _hideColorFlag = new Color(1, 1, 1, 0);
    }

    public void Show(MapActiveObject target, Image skull)
    {
        if (_showSequence != null)
        {
            _showSequence.Kill();
        }

        _target = target;
        Active = true;
        _showSequence = DOTween.Sequence();

        Bar.color = _hideColor;
        Flag.color = _hideColorFlag;
        // The name text shares the bar's show and hide colors.
        Name.color = _hideColor;
        _showSequence.Append(Bar.DOColor(_showColor, SHOW_SPEED));
        _showSequence.Join(Flag.DOColor(_showColorFlag, SHOW_SPEED));
        _showSequence.Join(Name.DOColor(_showColor, SHOW_SPEED));
        _skull = skull;
        if (_skull != null)
        {
            // The shared skull image is moved under the flag's parent; Hide moves it back under
            // this bar's parent and deactivates it.
            _skull.transform.parent = Flag.transform.parent;
            _skull.transform.localScale = Vector3.one;
            _skull.color = _hideColor;
            _skull.gameObject.SetActive(true);
            _showSequence.Join(_skull.DOColor(_showColor, SHOW_SPEED));
        }

        NameText.text = _target.Name;

        // A flag is shown only for targets with PlayerParams, looked up by the lowercased region.
        if (target.PlayerParams != null)
        {
            Flag.sprite = CountryFlagsList.GetFlag(target.PlayerParams.Region.ToLower());
            Flag.gameObject.SetActive(true);
        }
        else
        {
            Flag.gameObject.SetActive(false);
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

        _showSequence.Append(Bar.DOColor(_hideColor, SHOW_SPEED));
        _showSequence.Join(Flag.DOColor(_hideColorFlag, SHOW_SPEED));
        _showSequence.Join(Name.DOColor(_hideColor, SHOW_SPEED));
        // The object is deactivated only after the fade-out ends, so the fade stays visible.
        _showSequence.OnComplete(() => gameObject.SetActive(false));
        if (_skull != null)
        {
            _skull.transform.parent = transform.parent;
            _skull.gameObject.SetActive(false);
            _skull = null;
        }
        Active = false;
    }

    /// <summary>
    /// _target is not cleared by Hide, so the bar keeps following its last enemy while fading out.
    /// </summary>
    private void Update()
    {
        if (_target != null)
            _myTransform.anchoredPosition = _fightUi.GetScreenPosition(_target.center);
    }

    public void Refresh()
    {
        if (!Active)
        {
            return;
        }

        float distance = (WorldController.PlayerMachine.center - _target.center).magnitude;

        // For example, 1500 m gives 1 - 0.9 = 0.1, which is clamped up to MINSIZE 0.4.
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

        // Health is written straight into fillAmount, whose range is 0 to 1.
        Bar.fillAmount = _target.health;
    }
}

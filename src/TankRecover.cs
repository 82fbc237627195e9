/*
 * Slide-in panel that offers a paid tank recovery when the tank is stuck. A looping DOTween call
 * runs UpdateTimer every 0.1 s. That method builds a fail timer while the tank is nearly still
 * with strong vertical move input at zoom 1 or less, or when NeedHelp is set. Past 3 s, it shows
 * the panel if the price is affordable. While the tank moves upright, it saves a position every 3
 * s into a two-slot history. Recover charges the price and restores the older slot.
 */
using System;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class TankRecover : ShowHideMove
{
    public Text RecoverPriceText;
    public static bool NeedHelp;
    const float _RECOVERYTIME = 3;
    const float _UPDATEDELAY = 0.1f;
    /// <summary>
    /// Default cost is one unit of premium money.
    /// </summary>
    public Price RecoweryPrice = new Price { Type = PlayerInfo.Param.PremiumMoney, Value = 1 };

    Rigidbody _target;
    PersMove _moveControll;
    TankCameraControll _cameraControll;
    float _failTimer;
    float _lastPositionSave;
    Tween _timerTween;
    /// <summary>
    /// Index 0 holds the newest saved pose and index 1 the one before it; Recover uses index 1.
    /// </summary>
    Vector3[] _positionPull;
    Vector3[] _anglePull;

    public override void Init()
    {
        base.Init();
        _showPosition = transform.localPosition;
        // With a 400-wide panel, the hidden position is 460 units left of the shown one.
        _hidePosition = _showPosition + new Vector3(-GetComponent<RectTransform>().sizeDelta.x * 1.15f, 0);
        InstantHide();
    }

    public void Init(Rigidbody target, PersMove moveControl, Transform startTransform, TankCameraControll cameraControll)
    {
        Init();
        if (_timerTween != null)
            _timerTween.Kill();

        // If the price is unaffordable, no timer starts and the panel never appears.
        if (!PlayerInfo.Check( RecoweryPrice))
        { 
            return;
        }

        _target = target;
        _moveControll = moveControl;
        _cameraControll = cameraControll;
        _failTimer = 0;
        _positionPull = new Vector3[] { startTransform.position, startTransform.position };
        _anglePull = new Vector3[] { startTransform.eulerAngles, startTransform.eulerAngles };
        _lastPositionSave = 0;
        // SetLoops(-1) repeats forever; the tween is killed on re-init and in OnDestroy.
        _timerTween = DOVirtual.DelayedCall(_UPDATEDELAY, UpdateTimer).SetLoops(-1);
        RecoverPriceText.text = Localizator.s("RecoverTank1") + " " + RecoweryPrice.Value.ToString("F0"); 
        NeedHelp = false;
    }

    void OnDestroy()
    {
        if (_timerTween != null)
            _timerTween.Kill();
    }

    void UpdateTimer()
    {
        if (_target == null)
            return;

        float speed = _target.velocity.magnitude;

        // NeedHelp adds 0.15 per tick and is cleared each time, so it must be raised on about 20
        // consecutive ticks to trigger the panel.
        if (NeedHelp)
        {
            _failTimer += _UPDATEDELAY * 1.5f;
            NeedHelp = false;
        }
        else
            if (speed < 1f)
        {
            // Adds 0.1 per tick, so the panel needs just over 30 qualifying ticks, about 3 s.
            if (Mathf.Abs(_moveControll.Direction.y) > 0.3f && _cameraControll.CameraZoom <= 1f)
                _failTimer += _UPDATEDELAY;
        }
        else
        {
            // Any real movement resets the stuck timer and hides the panel.
            _failTimer = 0;
            if (isActive)
                Hide();

            // A save only counts while vertical speed is under 1 and the tank's up vector is
            // within roughly 78° of world up.
            if (Mathf.Abs(_target.velocity.y) < 1f && Vector3.Dot(_target.transform.up, Vector3.up) > 0.2f)
            {
                _lastPositionSave += _UPDATEDELAY;
                if (_lastPositionSave > _RECOVERYTIME)
                {
                    _positionPull[1] = _positionPull[0];
                    _positionPull[0] = _target.position;
                    _anglePull[1] = _anglePull[0];
                    _anglePull[0] = _target.transform.eulerAngles;

                    _lastPositionSave = 0;
                }
            }
            else
                if (_lastPositionSave > 1f)
                _lastPositionSave--;
        }

        // The price is checked again because the balance may have changed since Init.
        if (_failTimer > _RECOVERYTIME)
        {
            if (PlayerInfo.Check(RecoweryPrice))
                Show();

            _failTimer = 0;
        }
    }

    /// <summary>
    /// Velocities are cleared so the tank does not keep sliding, and both slots are filled so a
    /// second Recover cannot step further back.
    /// </summary>
    void SetPosition(Vector3 position, Vector3 angle)
    {
        _target.position = position;
        _target.transform.eulerAngles = angle;
        _target.velocity = Vector3.zero;
        _target.angularVelocity = Vector3.zero;
        _failTimer = 0;
        _lastPositionSave = 0;
        _positionPull[1] = position;
        _positionPull[0] = position;
        _anglePull[1] = angle;
        _anglePull[0] = angle;
    }

    public void Recover()
    {
        if (PlayerInfo.Check(RecoweryPrice))
        {
            PlayerInfo.Add(-RecoweryPrice);
            SetPosition(_positionPull[1], _anglePull[1]);
        }
        // Hides even when the price cannot be paid.
        Hide();
    }
}

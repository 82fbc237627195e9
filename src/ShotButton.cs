/*
 * Fire button that shoots on press and keeps shooting while held whenever the supplied reload
 * delay is at or below zero. Init wires the delay and shoot callbacks. FixedUpdate then polls the
 * delay on every physics step, drives the reload shadow's fill, and fires while the button is
 * pressed.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ShotButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
	public Image Shadow;
	public Image Icon;
	public bool ShowReload;
	public bool Interactable;


	public delegate float GetDelayAction();

	GetDelayAction _GetDelay;
	System.Action _Shoot;
    System.Action< Vector2 > _dragAction;
    Vector2 _pressPoint;
	bool _canDrag;
	bool _initialized;
	/// <summary>
	/// Starts at 1 so a press before the first FixedUpdate does not fire.
	/// </summary>
	float delay = 1;

	public void Init(GetDelayAction getDelayAction, System.Action shootAction, Sprite actionIcon, System.Action< Vector2 > dragAction = null)
	{
		_GetDelay = getDelayAction;
		_Shoot = shootAction;
        _dragAction = dragAction;
		Icon.gameObject.SetActive(actionIcon != null);
		Icon.sprite = actionIcon;
		Shadow.gameObject.SetActive(ShowReload);
		isPressed = false;
        _pressPoint = Vector2.zero;
        _canDrag = false;
		Interactable = true;
		_initialized = true;
	}

    void FixedUpdate()
	{
		if (!_initialized)
			return;

		// The callback's value is used directly as the shadow's fill amount.
		delay = _GetDelay();
		if (Shadow != null && ShowReload)
			Shadow.fillAmount = delay;

		// Repeats on every fixed step in which the button is held and the delay stays at or below
		// zero.
		if (delay <= 0 && isPressed)
			_Shoot();
	}

    public void OnPointerDown(PointerEventData eventData)
	{
		if (!Interactable)
			return;

		isPressed = true;
		// Fires at once if ready, rather than waiting for the next FixedUpdate.
		if (delay <= 0)
			_Shoot();

        _pressPoint = eventData.position;
        _canDrag = false;
	}

    public void OnPointerUp(PointerEventData eventData)
	{
		// Cleared before the Interactable check, so a button disabled mid-press still stops
		// firing.
		isPressed = false;
		if (!Interactable)
			return;

        _canDrag = false;
	}

    public bool isPressed
    {
        get; private set;
    }
}

/*
 * Drives a pressable UI element's look: on pointer down it fades a set of images and texts, plus
 * an optional secondary image set, to pressed colors and can play a Spine press animation, and on
 * release or re-enable it returns them. Init gathers these targets and attaches a Button whose
 * onClick goes to Click, which raises OnClick and an optional sound only while interactable. All
 * fades share one timer field, so each new fade stops the one before it, while Reset snaps
 * straight to the defaults.
 */
using Dordevel;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using System.Linq;
using Spine.Unity;

public class AnimatedButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
{
	public UnityEvent OnClick;

	public Color DefaultColor = Color.white;
	public Color PressedColor = Color.white;

	public Color DefaultColorSecondary = Color.white;
	public Color PressedColorSecondary = Color.white;

	public float ColorChangeSpeed = 0.5f;

	public Color DisableColor = Color.grey;
	public Color DisableColorSecondary = Color.grey;

	public bool AutoGetImages;
	public bool AutoGetText;
	public Image[] ColoredImages;
	public Text[] ColoredText;
	public Image[] ColoredImagesSecondary;

	public bool ReturnOnRelease;

	public bool PlaySoundClick = true;

	public bool UseSpine;
	public SkeletonGraphic SpineGraphic;
    public string PressSpineAnimationName;
    public string ReleaseSpineAnimationName;

    private List<Image> _images;
    private List<Text> _texts;

	private Timer _showTimer;

	private Color _startColor;
	private Color _startColorSecondary;

	private string _startSpineAnimation;

	private bool _interactable = true;

	/// <summary>
	/// Setting this runs Init first, so it works even before Awake; it then snaps to the defaults
	/// and, when false, fades to the disabled colors.
	/// </summary>
	public bool interactable
	{
		get { return _interactable; }
		set
		{
			Init();
			_interactable = value;
			SetInteractable(value);
		}
	}

	private bool _initialized;
	private string _currentAnimation;
	private bool _pressed;
    private Button _button;

	void Awake()
	{
		Init();
	}

	/// <summary>
	/// Runs once, and later calls return at the first check. Auto-found children and the listed
	/// arrays are merged, so a component found both ways is in the list twice and is just colored
	/// twice.
	/// </summary>
	public void Init()
	{
		if (_initialized)
            return;

        if (AutoGetImages)
			_images = GetComponentsInChildren<Image>().ToList();
		else
			_images = new List<Image>();

		if (ColoredImages != null)
		{
			for (int i = 0; i < ColoredImages.Length; i++)
				_images.Add(ColoredImages[i]);
		}

		if (AutoGetText)
			_texts = GetComponentsInChildren<Text>().ToList();
		else
			_texts = new List<Text>();

		if (ColoredText != null)
		{
			for (int i = 0; i < ColoredText.Length; i++)
				_texts.Add(ColoredText[i]);
		}

		SetColorToImages(DefaultColor);

        if (UseSpine)
        {
            if (SpineGraphic == null)
                SpineGraphic = GetComponentInChildren<SkeletonGraphic>();

			if (SpineGraphic != null)
			{
                // The starting animation is stored so Reset can return to it, and
                // _currentAnimation lets SetPress and SetRelease skip restarting an animation
                // already on track 0.
                SpineGraphic.Initialize(false);

				_startSpineAnimation = SpineGraphic.startingAnimation;
				_currentAnimation = _startSpineAnimation;
			}
        }

		if (_button == null)
		{
            _button = GetComponent<Button>();

            if (_button == null)
				_button = gameObject.AddComponent<Button>();

			// With Transition set to None, the Button's own tinting cannot fight the fades done
			// here.
			_button.transition = UnityEngine.UI.Selectable.Transition.None;
            _button.onClick.AddListener(Click);
		}

		_pressed = false;
		_initialized = true;
	}

	/// <summary>
	/// Pointer up restores the released look only when ReturnOnRelease is set; otherwise the
	/// pressed look stays until SetRelease, SetColor or Reset runs.
	/// </summary>
	void Drop()
    {
        if (!ReturnOnRelease)
            return;

		SetRelease();
	}

	public void SetPress()
	{
		StartColorChange(PressedColor, PressedColorSecondary);

		if (UseSpine && SpineGraphic!=null && _currentAnimation != PressSpineAnimationName)
		{
			SpineGraphic.AnimationState.SetAnimation(0, PressSpineAnimationName, false);
			_currentAnimation = PressSpineAnimationName;
		}

		_pressed = true;
	}

	public void SetRelease()
	{
		StartColorChange(DefaultColor, DefaultColorSecondary);

		if (UseSpine && SpineGraphic!=null && _currentAnimation != ReleaseSpineAnimationName)
		{
			SpineGraphic.AnimationState.SetAnimation(0, ReleaseSpineAnimationName, false);
            _currentAnimation = ReleaseSpineAnimationName;
		}

		_pressed = false;
	}

	public void SetColor(Color color, Color secondaryColor)
	{
		StartColorChange(color, secondaryColor);
    }

    /// <summary>
    /// Start colors are read from the first image, or else the first text, at call time, so an
    /// interrupted fade continues from its current color. With no images and no texts it returns
    /// before any timer starts, and secondary images stay unchanged too.
    /// </summary>
    private void StartColorChange(Color color, Color secondaryColor)
    { 
        if (_showTimer != null)
            _showTimer.Stop();

		if (_images.Count > 0)
			_startColor = _images[0].color;
		else if (_texts.Count > 0)
			_startColor = _texts[0].color;
		else
			return;

		if (ColoredImagesSecondary != null && ColoredImagesSecondary.Length > 0)
			_startColorSecondary = ColoredImagesSecondary[0].color;
		
		// The blend gives the target color when val is 0 and the start color when val equals
		// ColorChangeSpeed; with speed 0.5 and val 0.25 it is halfway. The final callback sets
		// exact target colors.
		_showTimer = Timer.StartTimer(ColorChangeSpeed,
			()=> 
			{
				SetColorToImages(color);
				SetColorToSecondaryImages(secondaryColor);
				_showTimer = null;
			},
			true,
			(val)=>
			{
				SetColorToImages(Color.Lerp(color, _startColor, val / ColorChangeSpeed));
				SetColorToSecondaryImages(Color.Lerp(secondaryColor, _startColorSecondary, val / ColorChangeSpeed));
			});
    }

    private void SetColorToImages(Color color)
    {
        for (int i = 0; i < _images.Count; i++)
            _images[i].color = color;

        for (int i = 0; i < _texts.Count; i++)
            _texts[i].color = color;
    }

	private void SetColorToSecondaryImages(Color color)
	{
        if (ColoredImagesSecondary == null)
            return;

		for (int i = 0; i < ColoredImagesSecondary.Length; i++)
			ColoredImagesSecondary[i].color = color;
    }

	public void OnPointerDown(PointerEventData eventData)
	{
		if (!_interactable)
			return;
		
		SetPress();
	}

	public void OnPointerUp(PointerEventData eventData)
	{
        if (!_interactable)
            return;

		Drop();
		_pressed = false;
	}

    /// <summary>
    /// The Button itself stays clickable, so this check is what blocks clicks while not
    /// interactable.
    /// </summary>
    public void Click()
    {
        if (!_interactable)
            return;

		if (OnClick != null)
            OnClick.Invoke();

        if (PlaySoundClick)
            SoundManager.PlayClick();
    }

	public void Reset()
	{
		if (_showTimer != null)
			_showTimer.Stop();

		SetColorToImages(DefaultColor);
		SetColorToSecondaryImages(DefaultColorSecondary);

        if (UseSpine && SpineGraphic != null)
		{
			SpineGraphic.timeScale = 1f;
            SpineGraphic.AnimationState.SetAnimation(0, _startSpineAnimation, false);
            _currentAnimation = _startSpineAnimation;
		}
	}

	private void SetInteractable(bool value)
	{
        Reset();

        if (!value)
            SetColor(DisableColor, DisableColorSecondary);
	}

	/// <summary>
	/// Clears only the flag read by OnEnable; colors and animation are not changed.
	/// </summary>
	public void OnPointerExit(PointerEventData eventData)
	{
		_pressed = false;
	}

	/// <summary>
	/// Reapplies the pressed or released look from _pressed; a non-interactable button keeps its
	/// disabled look.
	/// </summary>
	void OnEnable()
	{
		if (!_interactable)
			return;

		if (_pressed)
			SetPress();
        else
			SetRelease();
	}
}

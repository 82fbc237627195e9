/*
 * Turns pointer presses and drags on a UI element into a joystick vector in Direction, with a knob
 * image that follows the finger. Pointer down or drag maps the screen point into the element's
 * local space, measures it from the knob's rest position in units of maxDelta, and caps the length
 * at 1. Release zeroes Direction and returns the knob. Init must run before input because it sets
 * the rest position and maxDelta; Awake calls it only when the image is a raycast target. Show and
 * Hide fade both images and raise OnStateChanged.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;


public class PersMove : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerDownHandler, IPointerUpHandler
{

    /// <summary>
    /// Joystick output with length in the range 0 to 1, where 1 means the knob sits maxDelta from
    /// its rest position.
    /// </summary>
    public Vector2 Direction;
    public RectTransform PointObject;
    public bool UseKeyboard;

    public Event<bool> OnStateChanged;

    private bool moving;
    private Vector2 pointStartPos;
    /// <summary>
    /// Largest knob offset in local units: 90% of half the element's height.
    /// </summary>
    private float maxDelta;

    private bool lastUpdateMoving;

    private RectTransform _baseRectTransform;

    private Color _showColor;
    private Color _hideColor;

    private Image _image;
    private Image _pointImage;

    private Tween _showTween;

    private bool _interactable;
    private float health = 1;
    private float maxHealth = 1;

    /// <summary>
    /// Setting this to false also calls Reset, so a drag in progress stops moving the knob and
    /// Direction goes back to zero.
    /// </summary>
    public bool interactable
    {
        get { return _interactable; }
        set
        {
            _interactable = value;
            if (!value)
                Reset();
        }
    }

    public bool isUse
    {
        get { return moving; }
    }

    private void Awake()
    {
        _baseRectTransform = GetComponent<RectTransform>();
        _image = GetComponent<Image>();
        _pointImage = PointObject.GetComponent<Image>();

        _showColor = _image.color;
        // The hidden color keeps the same RGB at 60% of the starting alpha, so a fully opaque
        // image fades to alpha 0.6.
        _hideColor = _image.color;
        _hideColor.a *= 0.6f;

        _image.color = _hideColor;
        _pointImage.color = _hideColor;

        OnStateChanged = new Event<bool>();

        // When raycasting is off, Init is left to the caller. PersMoveField calls it on each
        // press.
        if (_image.raycastTarget)
            Init();

        _interactable = true;
    }

    public void Init()
    {
        // Puts the knob at the element's center and records that point as its rest position.
        PointObject.localPosition = _baseRectTransform.rect.center;
        pointStartPos = PointObject.localPosition;
        maxDelta = _baseRectTransform.rect.height / 2 * 0.9f;
        Show();
    }

    private void Show()
    {
        // Killing the running fade first means only one tween writes the colors, so a Hide cannot
        // fight a Show.
        if (_showTween != null)
            _showTween.Kill();

        Color tmpColor = _image.color;
        // Starts from the image's current color, so a fade that is cut short carries on from where
        // it stopped. Both images take the same color on each step.
        _showTween = DOTween.To(() => tmpColor, x =>
        {
            _image.color = x;
            _pointImage.color = x;
        }, _showColor, 0.3f);

        OnStateChanged.Invoke(true);
    }

    public void Hide()
    {
        if (_showTween != null)
            _showTween.Kill();

        Color tmpColor = _image.color;
        _showTween = DOTween.To(() => tmpColor, x =>
        {
            _image.color = x;
            _pointImage.color = x;
        }, _hideColor, 0.5f);

        OnStateChanged.Invoke(false);
    }

    public void Reset()
    {
        moving = false;
        Direction = Vector3.zero;
        PointObject.localPosition = pointStartPos;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (!_interactable)
            return;
        moving = true;
        RefreshPosition(eventData.position);
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (!_interactable)
            return;
        RefreshPosition(eventData.position);
    }

    /// <summary>
    /// Unlike the begin and drag handlers, this ignores interactable, so a release always clears
    /// Direction.
    /// </summary>
    public void OnEndDrag(PointerEventData eventData)
    {
        moving = false;
        Direction = Vector3.zero;
        PointObject.localPosition = pointStartPos;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (!_interactable)
            return;
        moving = true;
        RefreshPosition(eventData.position);
    }


    private void Update()
    {

    }

    public void OnPointerUp(PointerEventData eventData)
    {
        moving = false;
        Direction = Vector3.zero;
        PointObject.localPosition = pointStartPos;
    }

    private void RefreshPosition(Vector3 newPosition)
    {
        Vector2 localPoint;
        // A null camera maps the screen point directly, as for an overlay canvas.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(_baseRectTransform, (Vector2)newPosition, null, out localPoint);

        // Example: height 200 gives maxDelta 90, so a point 45 units right of rest gives (0.5, 0).
        // A point at (90, 90) gives (1, 1), which has length 1.414 and is scaled down to (0.707,
        // 0.707).
        Direction = (localPoint - pointStartPos) / maxDelta;

        float size = Direction.magnitude;
        if (size > 1)
        {
            Direction.x /= size;
            Direction.y /= size;
        }

        RefreshPointer();
    }

    private void RefreshPointer()
    {
        // Places the knob at the capped offset. In the example above that is about 63.6 units from
        // rest on each axis.
        PointObject.localPosition = Direction * maxDelta + pointStartPos;
    }

}

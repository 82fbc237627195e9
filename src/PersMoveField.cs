/*
 * Acts as a larger touch area for a PersMove joystick. On a press it moves the joystick under the
 * finger, re-centers it, and passes the press on. Drags and releases are forwarded too, and the
 * joystick is hidden when the touch ends.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


public class PersMoveField : MonoBehaviour, IBeginDragHandler, IPointerDownHandler, IDragHandler, IEndDragHandler, IPointerUpHandler
{

    public Image MyImage;
    public PersMove PersMove;

    private RectTransform _moveTransform;

    // Use this for initialization
    void Start()
    {
        _moveTransform = PersMove.GetComponent<RectTransform>();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // Moving the joystick before forwarding the press puts the first local point at its rest
        // position, so Direction starts at zero.
        _moveTransform.position = eventData.position;
        PersMove.Init();

        PersMove.OnPointerDown(eventData);
    }

    private void OnStateChanged(bool state)
    {
        // Turns off this area's raycasting while the state is true and turns it back on when
        // false.
        MyImage.raycastTarget = !state;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        PersMove.OnBeginDrag(eventData);
    }

    public void OnDrag(PointerEventData eventData)
    {
        PersMove.OnDrag(eventData);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        PersMove.OnEndDrag(eventData);
        PersMove.Hide();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        PersMove.OnPointerUp(eventData);
        PersMove.Hide();
    }
}

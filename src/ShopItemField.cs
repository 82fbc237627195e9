/*
 * Shows one regular shop entry: reward text and icon, artwork, price and an optional light sprite.
 * It reports to its ShopWindow either a purchase through Buy or a click through ClickField. A
 * click counts only when the pointer is released within 5 units of where it was pressed. Init must
 * be called with the window before any Buy or click.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.EventSystems;

public class ShopItemField : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public Text RewardText;
    public Image RewardIcon;
    public Image Image;
    public Text PriceText;
    public Image AdIcon;
    public Image Light;

    private ShopWindow _shopWindow;
    private int _num;
    private Vector2 _clickDistancePoint;

    public void Init (ShopWindow shopWindow)
    {
        _shopWindow = shopWindow;
    }

    public void Show(int num, string rewardValue, Sprite rewardIcon, Sprite image, string price, Sprite light, float scale = 1f)
    {
        _num = num;
        // An empty price or "0" shows the ad icon and the localized "free" label instead of a
        // price.
        if (price == string.Empty || price == "0")
        {
            AdIcon.gameObject.SetActive(true);
            PriceText.text = Localizator.s("free").ToUpper();
        }
        else
        {
            AdIcon.gameObject.SetActive(false);
            PriceText.text = price;
        }
        RewardText.text = rewardValue;
        RewardIcon.sprite = rewardIcon;
        Image.sprite = image;
        // The light sprite is optional. A null sprite hides the light object.
        if(light != null)
        {
            Light.sprite = light;
            Light.gameObject.SetActive(true);
        }
        else
        {
            Light.gameObject.SetActive(false);
        }
        // The same uniform scale is applied to both the artwork and the light, so they stay
        // aligned.
        Vector3 newScale = new Vector3(scale, scale, scale);
        Image.transform.localScale = newScale;
        Light.transform.localScale = newScale;
    }

    public void Buy()
    {
        _shopWindow.Buy(_num);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // Records the press position that OnPointerUp measures against.
        _clickDistancePoint = eventData.position;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // A release within 5 units counts as a click, so a 3-unit move reports and a 6-unit drag
        // does not.
        if ((eventData.position - _clickDistancePoint).magnitude < 5)
        {
            _shopWindow.ClickField(_num);
        }
    }
}

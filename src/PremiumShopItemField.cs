/*
 * Shows one premium shop entry and passes its purchase to the owning window. Init must run first,
 * because Buy forwards the stored id to that window's Buy. Show fills in the localized name, as
 * many description lines as there are Text slots, the icon and the price, and dims and disables
 * the entry when it is locked.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class PremiumShopItemField : MonoBehaviour
{
    [SerializeField] private Text nameText;
    [SerializeField] private Text[] descriptionText;
    [SerializeField] private Image image;
    [SerializeField] private Text priceText;
    [SerializeField] private AnimatedButton button;
    [SerializeField] private Button selfButton;

    private PremiumShopWindow shopWindow;
    private int id;
    private Vector2 clickDistancePoint;
    private bool locked;
    private CanvasGroup canvasGroup;

    public void Init(PremiumShopWindow shopWindow)
    {
        this.shopWindow = shopWindow;
    }

    public void Show(int id, string value, string name, string[] description, Sprite icon, string price, bool locked)
    {
        this.id = id;
        this.locked = locked;

        // An empty price or "0" is shown as the localized "free" label, which is what ad-video
        // entries receive from the window.
        if (price == string.Empty || price == "0")
        {
            priceText.text = Localizator.s("free").ToUpper();
        }
        else
        {
            priceText.text = price;
       }

        nameText.text = Localizator.s(name).ToUpper();
        // Description slots beyond the supplied array are hidden. Description strings beyond the
        // number of slots are ignored.
        for (int i = 0; i < descriptionText.Length; i++)
        {
            if (i < description.Length)
            {
                descriptionText[i].text = Localizator.s(description[i]).ToUpper();
                descriptionText[i].gameObject.SetActive(true);
            }
            else
            {
                descriptionText[i].gameObject.SetActive(false);
            }
        }
        image.sprite = icon;

        // The CanvasGroup is added on the first Show and reused by later calls.
        if (canvasGroup == null)
        {
            canvasGroup = gameObject.AddComponent<CanvasGroup>();
        }
        // Locked entries are drawn at 60% opacity, and both buttons stop taking input.
        canvasGroup.alpha = locked ? 0.6f : 1f;
        button.interactable = !locked;
        selfButton.interactable = !locked;
    }

    public void Buy()
    {
        // A locked entry does nothing, even if its button was not disabled.
        if (locked)
        {
            return;
        }
        shopWindow.Buy(id);
    }
}

/*
 * Shows one skin in the shop and handles its tap. The static window field, set from outside,
 * decides whether the skin counts as a decal or a camouflage, and it is told which element was
 * picked. Show must run before Click, since Click uses the item and the decal flag that Show
 * stores.
 */
using Dordevel;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One camouflage or decal of the shop. A tap selects it: an owned one is put on the current tank,
/// another is bought when the player can pay for it.
/// </summary>
public class CamouflagesShopElement : MonoBehaviour
{
    public static CamouflagesShopWindow window;

    public RawImage Preview;
    public Text Price;
    public Image PriceIcon;
    public GameObject Owned;

    private SkinInfo item;
    private bool isDecal;

    public SkinInfo Item
    {
        get { return item; }
    }

    public void Show(SkinInfo camouflageOrDecal)
    {
        item = camouflageOrDecal;
        // With no window, the element is treated as a camouflage.
        isDecal = window != null && window.Place == CamouflagesShopWindow.PlaceType.Decal;
        Preview.texture = item.Texture;
        bool owned = IsOwned();
        Owned.SetActive(owned);
        Price.gameObject.SetActive(!owned);
        // A skin with no price leaves the price text and icon as they were.
        if (!owned && item.Price != null)
        {
            Price.text = item.Price.Value.ToString("F0");
            PriceIcon.sprite = PlayerInfo.ParamIcon.ContainsKey(item.Price.Type) ? PlayerInfo.ParamIcon[item.Price.Type] : null;
        }
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    private bool IsOwned()
    {
        return isDecal ? StaticData.BoughtDecals.Contains(item.ID) : StaticData.BoughtCamouflages.Contains(item.ID);
    }

    /// <summary>The element's tap.</summary>
    public void Click()
    {
        if (!IsOwned())
        {
            // A skin with no price can't be bought and gets the no-money message; a premium price
            // the player can't pay gets the no-gold one.
            if (item.Price == null || !PlayerInfo.Check(item.Price))
            {
                PopupWindow.Show(Localizator.s(item.Price != null && item.Price.Type == PlayerInfo.Param.PremiumMoney ? "no_gold" : "no_money"),
                    Localizator.s(item.Price != null && item.Price.Type == PlayerInfo.Param.PremiumMoney ? "no_gold_message" : "no_money_message"));
                return;
            }
            PlayerInfo.Add(-item.Price);
            if (isDecal) StaticData.BoughtDecals.Add(item.ID);
            else StaticData.BoughtCamouflages.Add(item.ID);
            SoundManager.Play("UpgradeBuy");
        }
        int[] equipment = StaticData.TanksEquipment[StaticData.PlayerParams.TankID];
        // Slot 0 of the tank's equipment holds the camouflage and slot 1 the decal; the array is
        // changed in place, then copied into the equipped list before saving.
        equipment[isDecal ? 1 : 0] = item.ID;
        StaticData.PlayerParams.EquipedCards = new System.Collections.Generic.List<int>(equipment);
        StaticData.Save();
        window.SelectElement(this);
        // Show runs again so that, after a purchase, the owned mark replaces the price.
        Show(item);
    }
}

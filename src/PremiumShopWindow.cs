/*
 * Premium shop screen. Init runs only once: it binds each PremiumShopItemField child of
 * itemsParent to this window. Show blocks offline use except during the premium tutorial step,
 * then refreshes the entries and warns once about rooted devices. Refresh takes the premium
 * purchase list and the store prices, trims the list for the tutorial or removes ad-video entries
 * otherwise, and pairs list entries with item fields by position. Buy is called back from the
 * fields and either grants an ad-video pack directly or starts a store purchase. A static
 * reference lets ShowBoughtPopup reach the live window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Dordevel;
using Dordevel.Purchasing;
using Dordevel.UI;

public class PremiumShopWindow : AbstractScreen
{
    [SerializeField]
    private Transform itemsParent;
    private List<PremiumShopItemField> items;

    //TUTOR
    [SerializeField] private Transform tutorialWave;

    [SerializeField]
    private TankShopBoughtPopup boughtPopup;      //TUTOR BOUGHT POPUP

    private static PremiumShopWindow instantiate;
    private bool initialized;


    public override void Init()
    {
        if (initialized)
        {
            return;
        }
        // Initialises the ShopWindow screen through ScreenController before this screen sets
        // itself up.
        ScreenController.Init<ShopWindow>();
        instantiate = this;
        base.Init();

        items = new List<PremiumShopItemField>();

        // Only direct children that carry a PremiumShopItemField are collected, in child order.
        // That order decides which list entry each field shows in Refresh.
        for (int i = 0; i < itemsParent.childCount; i++)
        {
            PremiumShopItemField field = itemsParent.GetChild(i).GetComponent<PremiumShopItemField>();
            if (field != null)
            {
                field.Init(this);
                items.Add(field);
            }
        }

        initialized = true;
    }

    private bool rootWarningShowed = false;

    public override void Show(object[] args)
    {
        if (!DataBasePing.IsOnline)
        {
            // Offline, the shop still opens only while the tutorial is active and in its Premium
            // state. In every other case a popup is shown and the bottom bar is restored.
            if ((!HungarTutorial.isActive) || HungarTutorial.State != HungarTutorial.TutorialState.Premium)
            {
                PopupWindow.Show(Localizator.s("shop_lock_offline_title"), Localizator.s("shop_lock_offline_message"));
                ScreenController.Show<HungarBottomBar>();
                return;
            }
        }

        Refresh();

        base.Show(null);

        // rootWarningShowed is per window, so the rooted-device popup appears on the first Show
        // only.
        if (RootChecker.IsRootedDevice() && !rootWarningShowed)
        {
            PopupWindow.Show(Localizator.s("root_warning"), Localizator.s("root_shop_warning_message"));
            rootWarningShowed = true;
        }
    }

    private void Refresh()
    {
        // Tutorial mode lasts until the "PremiumTutorial_complete" key exists in SavePrefs.
        bool tutorial = ! SavePrefs.HasKey("PremiumTutorial_complete");

        PurchaseInfo[] purchases = Purchaser.Instance.GetPurchasesInfo();
        List<ShopWindowPurchases> premiumShop = ShopWindowPurchasesList.GetPurchases(ShopWindowPurchases.PurchaseType.PremiumAccaunt);
        // In tutorial mode only indices 0 to 2 are kept. For example, a list of five entries loses
        // indices 4 and then 3.
        if (tutorial)
        {
            //Убираем с туториала ненужные игроку пункты
            for (int i = premiumShop.Count - 1; i > 2 ; i--)
                premiumShop.RemoveAt(i);
        }
        else
        {
            // Outside the tutorial, ad-video entries are removed. The i-- after RemoveAt re-checks
            // the entry that moved into the same index.
            for (int i = 0; i < premiumShop.Count; i++)
            {
                if (premiumShop[i].AdVideo)
                {
                    premiumShop.RemoveAt(i);
                    i--;
                }
            }
        }

        // Ends as the index of the last ad-video entry shown during the tutorial, or -1 if there
        // is none.
        int advertisementIndex = -1;

        for (int i = 0; i < items.Count; i++)
        {
            // Fields past the end of the list, and fields whose entry is null, are hidden.
            if (i >= premiumShop.Count)
            {
                items[i].gameObject.SetActive(false);
                continue;
            }

            if (premiumShop[i] == null)
            {
                items[i].gameObject.SetActive(false);
                continue;
            }

            // The store price is matched by product id equal to the entry's Name. Ad-video entries
            // keep an empty price, which the field turns into "free". Paid entries with no store
            // price show "no_price".
            PurchaseInfo t = purchases.FirstOrDefault(x => x.Id == premiumShop[i].Name);
            string price = string.Empty;
            if (!premiumShop[i].AdVideo)
            {
                if (t == null || string.IsNullOrEmpty(t.PriceString))
                {
                    price = Localizator.s("no_price").ToUpper();
                }
                else
                {
                    price = t.PriceString;
                }
            }

            // During the tutorial every non-ad entry is locked, so only ad-video entries can be
            // used. The entry's ID is what the field later passes back to Buy.
            items[i].Show(premiumShop[i].ID, premiumShop[i].Value.ToString("F0"), premiumShop[i].Name, premiumShop[i].Description, premiumShop[i].Icon, price, tutorial && !premiumShop[i].AdVideo);

            if (tutorial && premiumShop[i].AdVideo)
            {
                advertisementIndex = i;
            }

            items[i].gameObject.SetActive(true);
        }


        // The wave is hidden on every refresh and only moved under the ad entry. ShowTutorWave
        // makes it visible.
        tutorialWave.gameObject.SetActive(false);

        if (advertisementIndex >= 0)
        {
            tutorialWave.parent = items[advertisementIndex].transform;
            tutorialWave.localScale = Vector3.one;
        }
    }

    public void ShowTutorWave(bool state)
    {
        tutorialWave.gameObject.SetActive(state);
    }

    public void Buy(int num)
    {
        // On a rooted device nothing is bought. During the premium tutorial, the tutorial step is
        // set to 26.
        if (RootChecker.IsRootedDevice())
        {
            if (HungarTutorial.isActive && HungarTutorial.State == HungarTutorial.TutorialState.Premium)
            {
                HungarTutorial.instantiate.Step = 26;
            }
            return;
        }

        // The id from the field is used as an index into the full
        // ShopWindowPurchasesList.Purchases, not into the filtered list from Refresh.
        ShopWindowPurchases purchase = ShopWindowPurchasesList.Purchases[num];
        if (purchase.AdVideo)
        {
            // Returns early while the plugin reports that a rewarded video is already showing.
            if (DordevelLocator.getPlugin().IsRewardedVideoShowing)
                return;

            SoundManager.PlayClick();
            // Ad-video packs are granted by name through ShopWindow.PackBuyed, without a store
            // call.
            ShopWindow.PackBuyed(purchase.Name);
            if (HungarTutorial.isActive && HungarTutorial.State == HungarTutorial.TutorialState.Premium)
            {
                HungarTutorial.CheckUpdate();
            }
        }
        else
        {
            Purchaser.Instance.BuyProductWithId(purchase.Name);
            SoundManager.PlayClick();
        }

        // StaticData is saved after either path.
        StaticData.Save();

    }

    /// <summary>
    /// Does nothing when no window exists. Otherwise it shows the purchase icon in the bought popup
    /// with the arguments true and 2.2f.
    /// </summary>
    public static void ShowBoughtPopup(ShopWindowPurchases purchase)        //TUTOR BOUGHT POPUP
    {
        if (instantiate != null)
        {
            instantiate.boughtPopup.Show(purchase.Icon, true, 2.2f);
        }
    }

    private void OnDestroy()
    {
        // Clears the static reference so ShowBoughtPopup does not reach a destroyed window.
        instantiate = null;
    }
}

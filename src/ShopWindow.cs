/*
 * Drives the currency shop screen: Show picks a category (coins, crystals or fuel), highlights its
 * tab and fills the item slots from ShopWindowPurchasesList, with store prices from Purchaser. Buy
 * either starts a rewarded video or a store purchase, and both end in the static PackBuyed, which
 * grants the goods, logs analytics and saves; PackFail reports a failed store purchase. Init must
 * run first, since it registers these callbacks with Purchaser and stores the live window in a
 * static field that the static handlers use to reach the on-screen money indicators.
 */
using System.Collections.Generic;
using System.Linq;
using DarkTonic.MasterAudio;
using UnityEngine;
using Dordevel;
using Dordevel.Purchasing;
using Dordevel.UI;

public class ShopWindow : AbstractScreen
{
    public AnimatedButton[] Tabs;
    public Transform ItemsParent;
    public HungarUpperIndicator MoneyIndicator;
    public HungarUpperIndicator PremiumMoneyIndicator;
    public Sprite MoneyLight;
    public Sprite CrystalLight;
    public Sprite FuelLight;

    private List<ShopItemField> _items;

    /// <summary>
    /// Category reused when Show is called with null args; it changes only after Show passes the
    /// online check.
    /// </summary>
    private ShopType _currentType = ShopType.Money;

    /// <summary>
    /// Live window for the static purchase handlers, set in Init and cleared in OnDestroy. When it
    /// is null, PackBuyed still grants rewards but shows the gain window without an indicator or
    /// icon.
    /// </summary>
    private static ShopWindow _instantiate;

    private bool _initialized;

    public override void Init()
    {
        if(_initialized)
            return;
        _instantiate = this;
        Purchaser purhaser = Purchaser.Instance;
        // Store results reach the static PackBuyed and PackFail, while rewarded videos call
        // PackBuyed directly from Buy, so both share one grant path.
        Purchaser.SetOnBuyAction(PackBuyed, PackFail);

        if (purhaser != null)
        {
            var c = DordevelLocator.getPlugin();
            if(c != null)
                purhaser.transform.SetParent(c.transform);
        }

        base.Init();
        for (int i = 0; i < Tabs.Length; i++)
            Tabs[i].Init();

        _items = new List<ShopItemField>();

        // Only children with a ShopItemField are kept, so _items[i] is the i-th item child rather
        // than the i-th child; Refresh fills slot i with the i-th purchase of the category.
        for (int i = 0; i < ItemsParent.childCount; i++)
        {
            ShopItemField item = ItemsParent.GetChild(i).GetComponent<ShopItemField>();
            if (item != null)
            {
                item.Init(this);
                _items.Add(item);
            }
        }
        
    }

    public override void Show(object[] args)
    {
        if (args != null)
        {
            // args[0] must hold a ShopType or its int value; any other elements are ignored.
            Show((ShopType) args[0]);
        }
        else
        {
            Show(_currentType);
        }
    }

    public void Show(int typeNum)
    {
        Show((ShopType) typeNum);
    }

    public enum ShopType
    {
        Money, Gold, Fuel
    }

    public static bool NewCardShowed = false;

    public void Show(ShopType type)
    {
        // Offline, the shop stays closed: a popup is shown, the bottom bar is brought up and
        // _currentType keeps its old value.
        if (!DataBasePing.IsOnline)
        {
            PopupWindow.Show(
                Localizator.s("shop_lock_offline_title"),
                Localizator.s("shop_lock_offline_message"),
                1
            );
            ScreenController.Show<HungarBottomBar>(null);
            return;
        }
        
        _currentType = type;
        RefreshTabs();
        // The Gold category shows PremiumMoney purchases; the enum order Money, Gold, Fuel also
        // matches the Tabs array indices used by RefreshTabs.
        switch (_currentType)
        {
            case ShopType.Fuel:
                Refresh(PlayerInfo.Param.Fuel);
                break;
            case ShopType.Gold:
                Refresh(PlayerInfo.Param.PremiumMoney);
                break;
            case ShopType.Money:
                Refresh(PlayerInfo.Param.Money);
                break;
        }

        base.Show(null);

        Amplitude.Instance.logEvent("open_shop", new Dictionary<string, object>()
        {
            {"type", type.ToString()}
        });
        
        // The root warning appears at most once per window instance, but Buy and PackBuyed return
        // early on a rooted device every time.
        if (RootChecker.IsRootedDevice() && !rootWarningShowed)
        {
            PopupWindow.Show(Localizator.s("root_warning"), Localizator.s("root_shop_warning_message"), 1);
            rootWarningShowed = true;
        }
    }
    
    private bool rootWarningShowed = false;

    void RefreshTabs()
    {
        // Tab i is pressed only when i equals the ShopType value, e.g. Fuel (2) presses Tabs[2]
        // and releases the others; tabs beyond the enum range stay released.
        for (int i = 0; i < Tabs.Length; i++)
        {
            if (i != (int) _currentType)
                Tabs[i].SetRelease();
            else
                Tabs[i].SetPress();
        }
    }

    /// <summary>
    /// Fills each slot from the category list: a slot past the end of the list, or one whose entry
    /// is null, is hidden. Ad-video items get no price text; a paid item with no store data, or an
    /// empty price, shows the localized no-price label in upper case.
    /// </summary>
    private void Refresh(PlayerInfo.Param purchaseType)
    {
        PurchaseInfo[] fromPurchaser = Purchaser.Instance.GetPurchasesInfo();
        for (int i = 0; i < _items.Count; i++)
        {
            List<ShopWindowPurchases> purchases = ShopWindowPurchasesList.GetPurchases(purchaseType);
            if (i >= purchases.Count)
            {
                _items[i].gameObject.SetActive(false);
                continue;
            }

            if (purchases[i] == null)
            {
                _items[i].gameObject.SetActive(false);
                continue;
            }

            // Store data is matched by the purchase Name, which is also the product id that Buy
            // sends to Purchaser.
            var prcInfo = fromPurchaser.FirstOrDefault(x => x.Id == purchases[i].Name);
            string price = string.Empty;
            if (!purchases[i].AdVideo)
            {
                if (prcInfo == null || string.IsNullOrEmpty(prcInfo.PriceString))
                    price = Localizator.s("no_price").ToUpper();
                else
                    price = prcInfo.PriceString;
            }

            Sprite lightIcon = null;
            float iconScale = 1f;
            // Each category chooses its glow sprite, and fuel icons are drawn at 0.8 scale. Every
            // displayed ad-video slot logs an ad_request event with its bonus and the current
            // balance, so each refresh logs again.
            switch (purchaseType)
            {
                case PlayerInfo.Param.Money:
                    lightIcon = MoneyLight;
                    if (purchases[i].AdVideo)
                        Amplitude.Instance.logEvent("ad_request", new Dictionary<string, object>()
                        {
                            {"type","free_coins"},
                            {"bonus",purchases[i].Value},
                            {"remain",PlayerInfo.Get(PlayerInfo.Param.Money)}
                        });
                    break;
                case PlayerInfo.Param.PremiumMoney:
                    lightIcon = CrystalLight;
                    if (purchases[i].AdVideo)
                        Amplitude.Instance.logEvent("ad_request", new Dictionary<string, object>()
                        {
                            {"type","free_crystals"},
                            {"bonus",purchases[i].Value},
                            {"remain",PlayerInfo.Get(PlayerInfo.Param.PremiumMoney)}
                        });
                    break;
                case PlayerInfo.Param.Fuel:
                    lightIcon = FuelLight;
                    iconScale = .8f;
                    if (purchases[i].AdVideo)
                        Amplitude.Instance.logEvent("ad_request", new Dictionary<string, object>()
                        {
                            {"type","free_fuel"},
                            {"bonus",purchases[i].Value},
                            {"remain",PlayerInfo.Get(PlayerInfo.Param.Fuel)}
                        });
                    break;
            }
            // Value is printed with no decimals, e.g. 1500 becomes "1500"; the count icon comes
            // from ParamSprites by purchase type.
            _items[i].Show(purchases[i].ID, purchases[i].Value.ToString("F0"),
                ShopWindowPurchasesList.ParamSprites[purchases[i].Type], purchases[i].Icon, price, lightIcon, iconScale);
            _items[i].gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// num indexes the full ShopWindowPurchasesList.Purchases array, not the slot index within the
    /// current category. On a rooted device nothing happens.
    /// </summary>
    public void Buy(int num)
    {
        if (RootChecker.IsRootedDevice())
            return;

        ShopWindowPurchases tmpPurchase = ShopWindowPurchasesList.Purchases[num];

        if (tmpPurchase.AdVideo)
        {
            // A tap while a rewarded video is already playing is ignored before anything is logged
            // or saved.
            if (DordevelLocator.getPlugin().IsRewardedVideoShowing)
                return;

            switch (tmpPurchase.Type)
            {
                case ShopWindowPurchases.PurchaseType.Money:
                    Amplitude.Instance.logEvent("ad_show", new Dictionary<string, object>()
                    {
                        {"type", "free_coins"},
                        {"bonus", tmpPurchase.Value},
                        {"remain", PlayerInfo.Get(PlayerInfo.Param.Money)}
                    });
                    break;
                case ShopWindowPurchases.PurchaseType.PremiumMoney:
                    Amplitude.Instance.logEvent("ad_show", new Dictionary<string, object>()
                    {
                        {"type", "free_crystals"},
                        {"bonus", tmpPurchase.Value},
                        {"remain", PlayerInfo.Get(PlayerInfo.Param.PremiumMoney)}
                    });
                    break;
                case ShopWindowPurchases.PurchaseType.Fuel:
                    Amplitude.Instance.logEvent("ad_show", new Dictionary<string, object>()
                    {
                        {"type", "free_fuel"},
                        {"bonus", tmpPurchase.Value},
                        {"remain", PlayerInfo.Get(PlayerInfo.Param.Fuel)}
                    });
                    break;
            }
            
            // The callback passed to the ad plugin wraps PackBuyed for this purchase's Name in
            // AdsRewardCrutch; if the video is not loaded, a not-ready popup is shown instead and
            // nothing is granted.
            if (DordevelLocator.getPlugin().IsRewardedVideoLoaded)
            {
                DordevelLocator.getPlugin().ShowRewardedVideoAd(
                    new System.Action(AdsRewardCrutch.CreateAdsRewardCrutch(() => { PackBuyed(tmpPurchase.Name); }).SetAdsRewardShowed)
                );
                SoundManager.PlayClick();
            }
            else
            {
                PopupWindow.Show(Localizator.s("video_ad"), Localizator.s("video_ad_not_ready"), 1);
                SoundManager.PlayClick();
            }
        }
        else
        {
            // Nothing is granted here; the grant is left to the callbacks registered in Init.
            Purchaser.Instance.BuyProductWithId(tmpPurchase.Name);
            SoundManager.PlayClick();
        }

        // Saved on every path that passes the root and video-showing checks, including when the
        // video was not ready.
        StaticData.Save();
    }

    /// <summary>
    /// Grants a purchase by name, for both store results and rewarded videos. Analytics events are
    /// logged before PlayerInfo.Add, so their remain field is the balance before the grant.
    /// </summary>
    public static void PackBuyed(string packName)
    {
        if (RootChecker.IsRootedDevice())
            return;

        // This pack name is handed to SalePopup and skips every grant, log and save below.
        if (packName == "offer_1")
        {
            SalePopup.Bought(packName);
            return;
        }

        ShopWindowPurchases tmpPurhase = ShopWindowPurchasesList.GetPurchases(packName);

        if (!tmpPurhase.AdVideo)
        {
            Amplitude.Instance.logEvent("inapp_purchase", new Dictionary<string, object>()
            {
                {"id", tmpPurhase.ID},
                {"status", "ok"}
            });
            // Only store purchases, not rewarded videos, count toward InappDone.
            StaticData.InappDone++;
        }

        switch (tmpPurhase.Type)
        {
            case ShopWindowPurchases.PurchaseType.Money:
                Amplitude.Instance.logEvent("spawn_money", new Dictionary<string, object>()
                {
                    {"type", (tmpPurhase.AdVideo) ? "ad_show" : "shop"},
                    {"value", tmpPurhase.Value},
                    {"remain", PlayerInfo.Get(PlayerInfo.Param.Money)}
                });
                break;
            case ShopWindowPurchases.PurchaseType.PremiumMoney:
                Amplitude.Instance.logEvent("spawn_crystal", new Dictionary<string, object>()
                {
                    {"type", (tmpPurhase.AdVideo) ? "ad_show" : "shop"},
                    {"value", tmpPurhase.Value},
                    {"remain", PlayerInfo.Get(PlayerInfo.Param.PremiumMoney)}
                });
                break;
            case ShopWindowPurchases.PurchaseType.Fuel:
                Amplitude.Instance.logEvent("spawn_fuel", new Dictionary<string, object>()
                {
                    {"type", (tmpPurhase.AdVideo) ? "ad_show" : "shop"},
                    {"value", tmpPurhase.Value},
                    {"remain", PlayerInfo.Get(PlayerInfo.Param.Fuel)}
                });
                break;
            case ShopWindowPurchases.PurchaseType.PremiumAccaunt:
                Amplitude.Instance.logEvent("spawn_premium", new Dictionary<string, object>()
                {
                    {"type", (tmpPurhase.AdVideo) ? "ad_show" : "shop"},
                    {"value", tmpPurhase.Value},
                    {"remain", StaticData.PremiumTime.TotalSeconds.ToString("F0")}
                });
                break;
        }

        // Only currency packs go through PlayerInfo; the inner switch's default branch is never
        // reached under this guard.
        if (tmpPurhase.Type == ShopWindowPurchases.PurchaseType.Money ||
            tmpPurhase.Type == ShopWindowPurchases.PurchaseType.PremiumMoney ||
            tmpPurhase.Type == ShopWindowPurchases.PurchaseType.Fuel)
        {
            PlayerInfo.Param param;
            switch (tmpPurhase.Type)
            {
                case ShopWindowPurchases.PurchaseType.Money:
                    param = PlayerInfo.Param.Money;
                    break;
                case ShopWindowPurchases.PurchaseType.PremiumMoney:
                    param = PlayerInfo.Param.PremiumMoney;
                    break;
                case ShopWindowPurchases.PurchaseType.Fuel:
                    param = PlayerInfo.Param.Fuel;
                    break;
                default:
                    param = PlayerInfo.Param.Money;
                    break;
            }

            // Balance before the grant, passed on so the gain window can start from it: with 200
            // coins and a 500 pack, sourceValue is 200 while PlayerInfo then holds 700.
            int sourceValue = (int) PlayerInfo.Get(param);
            PlayerInfo.Add(param, tmpPurhase.Value);
            if (_instantiate != null)
            {
                switch (param)
                {
                    case PlayerInfo.Param.Money:
                        MoneyGainWindow.ShowStatic(param, (int) tmpPurhase.Value, null, _instantiate.MoneyIndicator,
                            sourceValue, tmpPurhase.Icon);
                        break;
                    case PlayerInfo.Param.PremiumMoney:
                        MoneyGainWindow.ShowStatic(param, (int) tmpPurhase.Value, null,
                            _instantiate.PremiumMoneyIndicator, sourceValue, tmpPurhase.Icon);
                        break;
                    // Fuel has no indicator on this window, so it gets no target and a start value
                    // of 0.
                    default:
                        MoneyGainWindow.ShowStatic(param, (int) tmpPurhase.Value, null, null, 0, tmpPurhase.Icon);
                        break;
                }
            }
            else
            {
                // Without a live shop window there is no indicator or icon to pass.
                MoneyGainWindow.ShowStatic(param, (int) tmpPurhase.Value, null, null, 0);
            }
        }
        else if (tmpPurhase.Type == ShopWindowPurchases.PurchaseType.PremiumAccaunt)
        {
            // Value is multiplied by 3600 before SetPremium, e.g. 24 becomes 86400; the top bar
            // and bought popup appear only while the shop window exists.
            StaticData.SetPremium(tmpPurhase.Value * 3600);

            if (_instantiate != null)
            {
                ScreenController.Show<HungarTopBar>();

                PremiumShopWindow.ShowBoughtPopup(tmpPurhase);
            }
        }

        // Local save and then cloud save follow every grant except the SalePopup pack.
        SoundManager.Play("InAppBuy", false);
        StaticData.Save();
        Dordevel.SavePrefs.SaveToCloud();
    }

    /// <summary>
    /// The failure popup shows even when the name matches no purchase; only a known store purchase
    /// is logged as failed.
    /// </summary>
    public static void PackFail(string packName)
    {
        PopupWindow.Show(Localizator.s("donate_fail"), Localizator.s("donate_fail_message"), 1);

        ShopWindowPurchases tmpPurhase = ShopWindowPurchasesList.GetPurchases(packName);
        if (tmpPurhase != null && !tmpPurhase.AdVideo)
        {
            Amplitude.Instance.logEvent("inapp_purchase", new Dictionary<string, object>()
            {
                {"id", tmpPurhase.ID},
                {"status", "fail"}
            });
        }
    }

    public override void Hide(System.Action onHideCallback)
    {
        base.Hide(onHideCallback);
    }

    /// <summary>
    /// Clears the static reference so later purchase callbacks take the no-window branch of
    /// PackBuyed.
    /// </summary>
    void OnDestroy()
    {
        _instantiate = null;
    }

    public void ClickField(int num)
    {
    }
}

/*
 * Runs a one-time sale offer: a bundle of 150000 money, 550 premium money and tank 5, shown only
 * when the eligibility and time checks pass. ShowStatic runs CheckAvaible and then CheckTime,
 * builds the shared static window if needed, fills its text and shows it. Buy starts the store
 * purchase, and the static Bought grants the bundle and closes the sale window. If the popup is
 * still open, Bought also shows the tank confirmation. OnDestroy clears the static instance so
 * that the next ShowStatic builds a new one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class SalePopup : BasePopup
{
  [SerializeField] private Text packName;
  [SerializeField] private Image money;
  [SerializeField] private Image crystal;
  [SerializeField] private Image tank;
  [SerializeField] private Text moneyText;
  [SerializeField] private Text crystalText;
  [SerializeField] private Text tankText;

  [SerializeField] private Text buttonPrice;
  [SerializeField] private TankShopBoughtPopup tankBoughtPopup;

  private static SalePopup instance;

  private static bool showed = false;
  public static bool Showed { get { return showed; } }

  private static void GenerateWindow()
  {
    // Reuses a popup that is already in the scene, and loads the prefab from Resources only when
    // none is found.
    instance = FindObjectOfType<SalePopup>();
    if (instance == null)
    {
      var go = Instantiate(Resources.Load("Prefab/SalePopup") as GameObject);
      instance = go.GetComponent<SalePopup>();
    }
    instance.Init(false);
    instance.tankBoughtPopup.Init();
  }

  private void RefreshText()
  {
    packName.text = Localizator.s("offer_1_name");
    moneyText.text = "150000";
    crystalText.text = "550";
    var tank = TankParamsList.GetTank(5);
    this.tank.sprite = tank.Icon;
    tankText.text = Localizator.s(tank.Name);

    buttonPrice.text = GetPrice(PURCHASE_ID);
  }
  private static string GetPrice(string purchaseId)
  {
    // Gives an empty string when the product is not listed or has no price; CheckAvaible treats an
    // empty price as unavailable.
    var price = Dordevel.Purchasing.Purchaser.Instance.GetPurchasesInfo().FirstOrDefault(x => x.Id == purchaseId);
    var temp = string.Empty;
    if(price != null && !string.IsNullOrEmpty(price.PriceString))
    {
      temp = price.PriceString;
    }
    return temp;
  }

  public void Buy()
  {
    if (Dordevel.RootChecker.IsRootedDevice()) return;
    Dordevel.Purchasing.Purchaser.Instance.BuyProductWithId(PURCHASE_ID);
    Dordevel.SoundManager.PlayClick();
  }
  public static void Bought(string packName)
  {
    if (Dordevel.RootChecker.IsRootedDevice()) return;
    PlayerInfo.Add(PlayerInfo.Param.Money, 150000);
    PlayerInfo.Add(PlayerInfo.Param.PremiumMoney, 550);

    if (!StaticData.BoughtTanks.Contains(5))
    {
      StaticData.BoughtTanks.Add(5);
    }

    // Storing now minus two days makes CheckTime measure about 2 days, which is past SALE_PERIOD
    // of 1, so the offer stops showing.
    Dordevel.SavePrefs.Set(PREFS_NAME, SynchronizedTime.Time.AddDays(-2).Ticks);

    Dordevel.SoundManager.Play("InAppBuy", false);
    StaticData.Save();
    Dordevel.SavePrefs.SaveToCloud();

    // The confirmation popup appears only while the offer popup is active; otherwise the rewards
    // are still granted, with no popup.
    if (instance != null && instance.isActiveAndEnabled)
    {
      instance.tankBoughtPopup.Init();
      instance.tankBoughtPopup.OnHide = instance.Hide;
      instance.tankBoughtPopup.Show(TankParamsList.GetTank(5).Icon, false);
      Dordevel.UI.ScreenController.GetCurrentScreen().Show();
    }

    Amplitude.Instance.logEvent("inapp_purchase", new Dictionary<string, object> { { "id", packName }, { "status", "ok" } });
    ++StaticData.InappDone;
  }

  public static bool CheckAvaible()
  {
    if (HungarTutorial.isActive || HungarTutorial.GetStep() < 13 || !DataBasePing.IsVerifiedUser || 
      string.IsNullOrEmpty(GetPrice(PURCHASE_ID)))
      return false;

    if (Dordevel.RootChecker.IsRootedDevice()) return false;

    var boughtTanks = StaticData.BoughtTanks;
    // Only players whose owned tanks are all 0 or 7 qualify; any other id, including 5 once
    // bought, blocks the offer.
    for (int i = 0; i < boughtTanks.Count; ++i)
      if (boughtTanks[i] != 0 && boughtTanks[i] != 7)
        return false;

    if (PlayerPrefs.GetInt("SalePopupShowed", 0) != 1)
    {
      // Losses are deathmatch starts minus wins. Before the first showing, the first call records
      // this count and returns false. A later call passes only after the count has changed, for
      // example from a recorded 3 to a current 4.
      int current = (int)(PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.DeathMatchStart) - PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.DeathMatchWon));
      if (losesCount < 0 || losesCount == current)
      {
        losesCount = current;
        return false;
      }
    }

    return true;
  }
  private static bool CheckTime()
  {
    // The first time check starts the sale window at the current synchronized time.
    if (!Dordevel.SavePrefs.HasKey(PREFS_NAME))
    {
      var time = SynchronizedTime.Time;
      Dordevel.SavePrefs.Set(PREFS_NAME, time.Ticks);
      return true;
    }

    DateTime saleTime = new DateTime(Dordevel.SavePrefs.Get<long>(PREFS_NAME));
    TimeSpan duration = SynchronizedTime.Time - saleTime;
    // The window is open from its start to SALE_PERIOD days later; a negative duration, when the
    // clock is before the start, fails.
    if (duration.TotalDays >= 0 && duration.TotalDays <= SALE_PERIOD)
    {
      return true;
    }
    return false;
  }
  public static void ShowStatic(string callFrom = null)
  {
    if (!CheckAvaible()) return;
    if (!CheckTime()) return;

    if (instance == null)
      GenerateWindow();

    instance.RefreshText();
    instance.Show();

    if (!string.IsNullOrEmpty(callFrom))
    {
      Amplitude.Instance.logEvent("SalePopup_open", new Dictionary<string, object>() { { "from", callFrom } });
    }

    // Setting this flag skips the loss-change wait in CheckAvaible on later calls.
    PlayerPrefs.SetInt("SalePopupShowed", 1);
    showed = true;
  }
  private void OnDestroy()
  {
    instance = null;
  }

  public static TimeSpan TimeLeft()
  {
    // The result goes negative once the window has passed.
    DateTime saleTime = new DateTime(Dordevel.SavePrefs.Get<long>(PREFS_NAME));
    saleTime = saleTime.AddDays(SALE_PERIOD);
    return saleTime - SynchronizedTime.Time;
  }

  public void Hide()
  {
    Hide(null);
  }

  const string PURCHASE_ID = "offer_1";
  const int SALE_PERIOD = 1;
  const string PREFS_NAME = "SaleOffer1";
  /// <summary>
  /// A value of -1 means no loss count has been recorded yet.
  /// </summary>
  static int losesCount = -1;
}

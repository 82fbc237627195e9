/*
 * ShopWindowPurchases describes one shop offer. ShopWindowPurchasesList is a ScriptableObject
 * asset loaded from Resources whose Init copies the asset's offers, sorted by ID, into the static
 * Purchases list and builds a map from purchase type to sprite. Every lookup reads that static
 * list, so Init must run before any of them; StaticData.Init calls it. Lookups by ID or name
 * return the first match or null, while lookups by type return a new filtered list.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;

[Serializable]
public class ShopWindowPurchases
{
    public enum PurchaseType { Money, PremiumMoney, Fuel, PremiumAccaunt }
    public string Name;//Нужен для получения покупки через код
    public int ID;
    public bool AdVideo;

    public Sprite Icon;
    public PurchaseType Type;
    public float Value;
    public string[] Description;
}

[CreateAssetMenu(fileName = "Assets/Resources/ShopWindowPurchases", menuName = "GameConfigs/Base/ShopWindowPurchases", order = 1)]
public class ShopWindowPurchasesList : ScriptableObject
{
    /// <summary>
    /// The loaded asset; a non-null value means Init has already run.
    /// </summary>
    private static ShopWindowPurchasesList _current = null;

    public List<ShopWindowPurchases> purchases;
    public Sprite silverSprite;
    public Sprite goldSprite;
    public Sprite expSprite;
    public Sprite fuelSprite;

    /// <summary>
    /// Init fills this only for Money, PremiumMoney and Fuel, so indexing it with PremiumAccaunt
    /// throws KeyNotFoundException.
    /// </summary>
    public static Dictionary<ShopWindowPurchases.PurchaseType, Sprite> ParamSprites;

    private void OrderByID()
    {
        // Writes the sorted copy into the static Purchases list, leaving the asset's own list in
        // its authored order. OrderBy is stable, so entries with equal IDs keep their asset order.
        Purchases = purchases
            .OrderBy(x => x.ID)
            .ToList(); ;
    }

    //--------------------- Instance -------------------
    static int _lastDayUpdate = 0;
    public static List<ShopWindowPurchases> Purchases;

    public static void Init()
    {
        // If Resources.Load finds no asset, _current stays null and the next line throws
        // NullReferenceException.
        if (_current != null) return;
        _current = Resources.Load<ShopWindowPurchasesList>("ShopWindowPurchases");
        _current.OrderByID();
        ParamSprites = new Dictionary<ShopWindowPurchases.PurchaseType, Sprite>();
        ParamSprites.Add(ShopWindowPurchases.PurchaseType.Money, _current.silverSprite);
        ParamSprites.Add(ShopWindowPurchases.PurchaseType.PremiumMoney, _current.goldSprite);
        ParamSprites.Add(ShopWindowPurchases.PurchaseType.Fuel, _current.fuelSprite);
    }

    //--------------------- GET INFO -------------------

    public static ShopWindowPurchases GetPurchases(int id)
    {
        // Returns the first entry in ID order with this ID, or null if none matches.
        return Purchases.FirstOrDefault(x => x.ID == id);
    }

    public static ShopWindowPurchases GetPurchases(string name)
    {
        return Purchases.FirstOrDefault(x => x.Name == name);
    }

    /// <summary>
    /// Maps a player reward parameter to a purchase type; any parameter other than Money,
    /// PremiumMoney or Fuel yields an empty list.
    /// </summary>
    public static List<ShopWindowPurchases> GetPurchases(PlayerInfo.Param rewardType)
    {
        ShopWindowPurchases.PurchaseType type;
        switch (rewardType)
        {
            case PlayerInfo.Param.Money:
                type = ShopWindowPurchases.PurchaseType.Money; break;
            case PlayerInfo.Param.PremiumMoney:
                type = ShopWindowPurchases.PurchaseType.PremiumMoney; break;
            case PlayerInfo.Param.Fuel:
                type = ShopWindowPurchases.PurchaseType.Fuel; break;
            default:
                return new List<ShopWindowPurchases>();
        }
        return GetPurchases(type);
    }

    public static List<ShopWindowPurchases> GetPurchases(ShopWindowPurchases.PurchaseType purchaseType)
    {
        return Purchases
            .Where(x => x.Type == purchaseType)
            .ToList();
    }

    //--------------- PROPERTIES ------------------

    public static int PurchasesCount
    {
        get { return Purchases.Count; }
    }

    /// <summary>
    /// Returns the same list instance that the lookups use, so a caller's changes to it affect
    /// them.
    /// </summary>
    public static List<ShopWindowPurchases> PurchasesList
    {
        get { return Purchases; }
    }
}

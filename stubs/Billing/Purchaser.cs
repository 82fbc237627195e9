// Stand-in for the billing service (Dordevel.Purchasing): every purchase ends unpaid and reaches the fail callback. Only test code switches it to paid.
using System;
using UnityEngine;

namespace Dordevel.Purchasing
{
    [Serializable]
    public class PurchaseInfo
    {
        public string Id;
        public string PriceString;
    }

    public class Purchaser : MonoBehaviour
    {
        static Purchaser instance;
        static Action<string> onBuy, onFail;
        /// <summary>Set by tests alone: purchases then end paid.</summary>
        public static bool PaidForTests;

        /// <summary>The products that the game sets up for the store, from its view Resources/Prefab/Purchaser.</summary>
        public PurchaseInfo[] Products = new PurchaseInfo[0];

        public static Purchaser Instance
        {
            get
            {
                if (instance == null)
                {
                    var view = Resources.Load<GameObject>("Prefab/Purchaser");
                    instance = view != null ? Instantiate(view).GetComponent<Purchaser>() : new GameObject("Purchaser").AddComponent<Purchaser>();
                    DontDestroyOnLoad(instance.gameObject);
                }
                return instance;
            }
        }

        public static void SetOnBuyAction(Action<string> buy, Action<string> fail) { onBuy = buy; onFail = fail; }

        public PurchaseInfo[] GetPurchasesInfo() => Products;

        public void BuyProductWithId(string id)
        {
            Debug.Log("Billing: purchase " + id + (PaidForTests ? " paid" : " not paid"));
            if (PaidForTests) onBuy?.Invoke(id); else onFail?.Invoke(id);
        }
    }
}

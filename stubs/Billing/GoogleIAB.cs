// Stand-in for Prime31's Google Play in-app billing plugin (a store), written from scratch: the catalogue is what
// the host registers, as a store console holds it; every purchase is answered unpaid unless a test's own call pays.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Prime31
{
    public class GoogleSkuInfo
    {
        public string productId;
        public string title;
        public string price;

        public GoogleSkuInfo(string productId, string title, string price)
        {
            this.productId = productId;
            this.title = title;
            this.price = price;
        }
    }

    public class GooglePurchase
    {
        public string productId;
        public string orderId;

        public GooglePurchase(string productId, string orderId)
        {
            this.productId = productId;
            this.orderId = orderId;
        }
    }

    public static class GoogleIABManager
    {
        public static event Action billingSupportedEvent;
        public static event Action<string> billingNotSupportedEvent;
        public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
        public static event Action<string> queryInventoryFailedEvent;
        public static event Action<GooglePurchase> purchaseSucceededEvent;
        public static event Action<string, int> purchaseFailedEvent;
        public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
        public static event Action<string> consumePurchaseFailedEvent;

        internal static void BillingSupported() { billingSupportedEvent?.Invoke(); }
        internal static void QueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus) { queryInventorySucceededEvent?.Invoke(purchases, skus); }
        internal static void QueryInventoryFailed(string error) { queryInventoryFailedEvent?.Invoke(error); }
        internal static void PurchaseSucceeded(GooglePurchase purchase) { purchaseSucceededEvent?.Invoke(purchase); }
        internal static void PurchaseFailed(string error, int response) { purchaseFailedEvent?.Invoke(error, response); }
        internal static void ConsumePurchaseSucceeded(GooglePurchase purchase) { consumePurchaseSucceededEvent?.Invoke(purchase); }
        internal static void ConsumePurchaseFailed(string error) { consumePurchaseFailedEvent?.Invoke(error); }
    }

    // Answers at once, through GoogleIABManager's events.
    public static class GoogleIAB
    {
        // Google Play billing response codes
        public const int ResultError = 6, ResultItemUnavailable = 4, ResultItemAlreadyOwned = 7;

        static readonly Dictionary<string, GoogleSkuInfo> catalogue = new Dictionary<string, GoogleSkuInfo>();
        static readonly Dictionary<string, GooglePurchase> owned = new Dictionary<string, GooglePurchase>();
        static bool initialised;
        static bool pays;
        static int orders;

        // The store console: the products on sale (the host registers them).
        public static void RegisterProduct(string sku, string title, string price)
        {
            catalogue[sku] = new GoogleSkuInfo(sku, title, price);
        }

        // For tests only: purchases are paid while set.
        public static void PayForTest(bool pay)
        {
            pays = pay;
        }

        // For tests: nothing owned, unpaid, not initialised; the catalogue stays.
        public static void Reset()
        {
            owned.Clear();
            initialised = false;
            pays = false;
            orders = 0;
        }

        static void Print(string line)
        {
            EngineHost.Print("[store] " + line);
        }

        public static void init(string publicKey)
        {
            initialised = true;
            Print("billing supported");
            GoogleIABManager.BillingSupported();
        }

        public static void queryInventory(string[] skus)
        {
            if (!initialised)
            {
                Print("inventory: billing not initialised");
                GoogleIABManager.QueryInventoryFailed("billing not initialised");
                return;
            }
            List<GoogleSkuInfo> infos = skus.Where(catalogue.ContainsKey).Select(s => catalogue[s]).ToList();
            List<GooglePurchase> purchases = skus.Where(owned.ContainsKey).Select(s => owned[s]).ToList();
            Print("inventory: " + infos.Count + " products, " + purchases.Count + " owned");
            GoogleIABManager.QueryInventorySucceeded(purchases, infos);
        }

        public static void purchaseProduct(string sku)
        {
            string error = !initialised ? "billing not initialised"
                : !catalogue.ContainsKey(sku) ? "item unavailable"
                : owned.ContainsKey(sku) ? "item already owned"
                : !pays ? "payment declined" : null;
            if (error != null)
            {
                Print("purchase " + sku + ": " + (error == "payment declined" ? "declined" : error));
                GoogleIABManager.PurchaseFailed(error, error == "item unavailable" ? ResultItemUnavailable : error == "item already owned" ? ResultItemAlreadyOwned : ResultError);
                return;
            }
            GooglePurchase purchase = new GooglePurchase(sku, "GPA.0000-0000-0000-" + (++orders).ToString("D5"));
            owned[sku] = purchase;
            Print("purchase " + sku + ": paid");
            GoogleIABManager.PurchaseSucceeded(purchase);
        }

        public static void consumeProduct(string sku)
        {
            GooglePurchase purchase;
            if (!owned.TryGetValue(sku, out purchase))
            {
                Print("consume " + sku + ": not owned");
                GoogleIABManager.ConsumePurchaseFailed("item not owned");
                return;
            }
            owned.Remove(sku);
            Print("consume " + sku + ": consumed");
            GoogleIABManager.ConsumePurchaseSucceeded(purchase);
        }
    }
}

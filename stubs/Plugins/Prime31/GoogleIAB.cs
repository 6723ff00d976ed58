// Stand-in for Prime31's Google Play In-App Billing plug-in (GoogleIAB, GoogleIABManager,
// GooglePurchase, GoogleSkuInfo). There is no store here: billing answers unpaid. The inventory
// holds no purchase and a purchase fails, unless a test's own call sets one (Prime31.StandIn).
// The manager's events are raised on the frame loop, a frame after the call, as the store's
// answers would arrive.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.StandIn;

namespace Prime31
{
    public enum GooglePurchaseState
    {
        Purchased,
        Canceled,
        Refunded,
    }

    public class GooglePurchase
    {
        public string orderId { get; set; }
        public string productId { get; set; }
        public GooglePurchaseState purchaseState { get; set; }
        public string purchaseToken { get; set; }
        public string signature { get; set; }
        public string originalJson { get; set; }
    }

    public class GoogleSkuInfo
    {
        public string price { get; set; }
        public string productId { get; set; }
        public string priceCurrencyCode { get; set; }
        public long priceAmountMicros { get; set; }
    }

    public static class GoogleIAB
    {
        public static void init(string publicKey)
        {
            Player.Post(() => GoogleIABManager.BillingSupported());
        }

        public static void unbindService()
        {
        }

        /// <summary>Answers the products the store has (those a test set) and the purchases not yet consumed.</summary>
        public static void queryInventory(string[] skus)
        {
            var wanted = skus ?? new string[0];
            var skuInfos = StandIn.GooglePlayStore.SkuInfos.Where(x => wanted.Contains(x.productId)).ToList();
            var purchases = StandIn.GooglePlayStore.Purchases.Where(x => wanted.Contains(x.productId)).ToList();
            Player.Post(() => GoogleIABManager.QueryInventorySucceeded(purchases, skuInfos));
        }

        /// <summary>Fails (as a cancelled purchase) unless a test set a purchase of that product.</summary>
        public static void purchaseProduct(string sku, string developerPayload)
        {
            var purchase = StandIn.GooglePlayStore.Purchases.FirstOrDefault(x => x.productId == sku);
            if (purchase == null)
            {
                Player.Post(() => GoogleIABManager.PurchaseFailed("User canceled", 1));
                return;
            }

            Player.Post(() => GoogleIABManager.PurchaseSucceeded(purchase));
        }

        /// <summary>Consumes the purchase of that product; fails when there is none.</summary>
        public static void consumeProduct(string sku)
        {
            var purchase = StandIn.GooglePlayStore.Purchases.FirstOrDefault(x => x.productId == sku);
            if (purchase == null)
            {
                Player.Post(() => GoogleIABManager.ConsumePurchaseFailed("Item not owned: " + sku));
                return;
            }

            StandIn.GooglePlayStore.Purchases.Remove(purchase);
            Player.Post(() => GoogleIABManager.ConsumePurchaseSucceeded(purchase));
        }
    }

    public static class GoogleIABManager
    {
        public static event Action billingSupportedEvent;
#pragma warning disable 67 // the store here supports billing, fails no query and verifies nothing
        public static event Action<string> billingNotSupportedEvent;
        public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
        public static event Action<string> queryInventoryFailedEvent;
        public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
#pragma warning restore 67
        public static event Action<GooglePurchase> purchaseSucceededEvent;
        public static event Action<string, int> purchaseFailedEvent;
        public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
        public static event Action<string> consumePurchaseFailedEvent;

        internal static void BillingSupported() { billingSupportedEvent?.Invoke(); }

        internal static void QueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skuInfos) { queryInventorySucceededEvent?.Invoke(purchases, skuInfos); }

        internal static void PurchaseSucceeded(GooglePurchase purchase) { purchaseSucceededEvent?.Invoke(purchase); }

        internal static void PurchaseFailed(string error, int response) { purchaseFailedEvent?.Invoke(error, response); }

        internal static void ConsumePurchaseSucceeded(GooglePurchase purchase) { consumePurchaseSucceededEvent?.Invoke(purchase); }

        internal static void ConsumePurchaseFailed(string error) { consumePurchaseFailedEvent?.Invoke(error); }
    }
}

namespace Prime31.StandIn
{
    /// <summary>Host API of the billing stand-in (no part of Prime31): what the store holds.</summary>
    public static class GooglePlayStore
    {
        /// <summary>The products the store offers; none unless a test adds them.</summary>
        public static readonly List<GoogleSkuInfo> SkuInfos = new List<GoogleSkuInfo>();

        /// <summary>Purchases made and not yet consumed; only a test's own call adds one.</summary>
        public static readonly List<GooglePurchase> Purchases = new List<GooglePurchase>();

        public static void Reset()
        {
            SkuInfos.Clear();
            Purchases.Clear();
        }
    }
}

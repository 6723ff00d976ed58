/*
 * Buys a diamond pack in the shop against the static Google Play store. OpenShop signs in a player
 * with 10 free and 5 paid diamonds, sets the age, adds one product and waits for its row. Buy taps
 * the button and confirms the notice. It returns that notice, whose title the tests then watch for
 * the outcome. The purchases the test adds decide the outcome: with none, billing reports the
 * purchase unpaid.
 */
using System;
using System.Linq;
using Assets.Scripts.Core;
using Burst.Shared.Dto.User;
using Prime31;
using Prime31.StandIn;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Burst.Tests.HomeShop
{
    public class ShopTests : IDisposable
    {
        public void Dispose()
        {
            GooglePlayStore.Reset();
            HomeShopHost.End();
        }

        private static UIShopItemPrefabController OpenShop(AgeCategory age)
        {
            HomeShopHost.StartSignedIn(new UserInfoDto { Uid = 9, FreeDiamond = 10, PaidDiamond = 5 });
            GlobalObject.Instance.AgeCategory = age;
            GooglePlayStore.SkuInfos.Add(new GoogleSkuInfo { productId = "diamond_120", price = "¥1,200", priceCurrencyCode = "JPY", priceAmountMicros = 1200000000 });
            new GameObject("UIShopManager").AddComponent<UIShopManager>();
            UIShopItemPrefabController item = null;
            Assert.True(Player.RunUntil(() => (item = UnityEngine.Object.FindObjectOfType<UIShopItemPrefabController>()) != null, 10), "no product listed");
            // One more frame so the row's texts and buy button are set.
            Player.Step();
            return item;
        }

        private static NoticeShortController Buy(UIShopItemPrefabController item)
        {
            item.BuyButton.onClick.Invoke();
            var notice = NoticeManager.Instance.NoticeShortController;
            // Waits for the confirmation title, not just any visible notice, because the same
            // controller later shows the outcome.
            Assert.True(Player.RunUntil(() => notice.gameObject.activeSelf && notice.TitleText.text == "購入確認", 5), "no confirmation");
            HomeShopHost.PressOk(notice);
            return notice;
        }

        /// <summary>
        /// The store holds a payment for the product (the test's own purchase, after an earlier
        /// one not yet consumed, which the shop consumes first): the server grants the diamonds
        /// and the month's spending grows by the price.
        /// </summary>
        [Fact]
        public void PaidPurchaseIsGrantedByTheServer()
        {
            var item = OpenShop(AgeCategory.Over20);
            Assert.Equal("ダイヤ120個" + Environment.NewLine + "1200円", item.ItemText.text);
            Assert.Single(UnityEngine.Object.FindObjectsOfType<UIShopItemPrefabController>());
            GooglePlayStore.Purchases.Add(new GooglePurchase { productId = "diamond_120", orderId = "old" });
            GooglePlayStore.Purchases.Add(new GooglePurchase { productId = "diamond_120", orderId = "GPA.1", purchaseToken = "token", signature = "sig", originalJson = "{}" });

            var notice = Buy(item);

            Assert.True(Player.RunUntil(() => notice.gameObject.activeSelf && notice.TitleText.text == "購入完了", 10), "no purchase");
            Assert.Equal(125, GlobalObject.Instance.UserInfo.PaidDiamond);
            // The month's charge starts at 4000 (see the unpaid test) and grows by the 1200 price:
            // 4000 + 1200 = 5200.
            Assert.Equal(5200, UIShopManager.Instance.ChargingForCurrentMonth.Value);
            // No not-consumed marker for the product may be left in PlayerPrefs.
            Assert.False(PlayerPrefs.HasKey("NotConsumedProduct-diamond_120"));
            Assert.Empty(GooglePlayStore.Purchases);
            Assert.Empty(Player.Exceptions);
        }

        /// <summary>Billing answers unpaid: the purchase is reported cancelled and nothing is granted.</summary>
        [Fact]
        public void UnpaidPurchaseIsCancelled()
        {
            var item = OpenShop(AgeCategory.Over20);

            // No purchase was added to the store, so billing answers unpaid.
            var notice = Buy(item);

            Assert.True(Player.RunUntil(() => notice.gameObject.activeSelf && notice.TitleText.text == "キャンセルされました", 10), "no cancel notice");
            Assert.Equal(5, GlobalObject.Instance.UserInfo.PaidDiamond);
            // The month's charge stays at its starting 4000.
            Assert.Equal(4000, UIShopManager.Instance.ChargingForCurrentMonth.Value);
        }

        /// <summary>The buy button is off once the price would pass the month's limit for the age.</summary>
        [Theory]
        [InlineData(AgeCategory.Under16, false)]
        [InlineData(AgeCategory.Between16And19, true)]
        [InlineData(AgeCategory.Over20, true)]
        public void MonthlyLimitOfTheAgeTurnsTheBuyButtonOff(AgeCategory age, bool enabled)
        {
            var item = OpenShop(age);

            // With 4000 already charged this month, the 1200 price would bring the total to 5200.
            // Only Under16 expects the button off at that total.
            Assert.Equal(enabled, item.BuyButton.enabled);
        }
    }
}

/*
 * Runs the limited shop end to end, with a signed-in player and the static Google Play store
 * filled by the test. The test fills the store's products, then adds the shop component and waits
 * for its rows. It buys a set through the confirmation notice and checks what the server grants.
 * Dispose clears the store and ends the host, so the next test starts from empty shared state.
 */
using System;
using System.Linq;
using Burst.Shared.Dto.User;
using Prime31;
using Prime31.StandIn;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Burst.Tests.HomeShop
{
    public class LimitedShopTests : IDisposable
    {
        public void Dispose()
        {
            // The store's products and purchases are static, so they must be cleared here or they
            // leak into the next test.
            GooglePlayStore.Reset();
            HomeShopHost.End();
        }

        /// <summary>
        /// The limited shop lists the store's products with their sale's end; a gacha of rarity
        /// 10 shows no banner. A paid set is granted by the server: its characters join the box
        /// and its buy button goes off.
        /// </summary>
        [Fact]
        public void PaidSetIsGrantedAndCannotBeBoughtAgain()
        {
            HomeShopHost.StartSignedIn(new UserInfoDto { Uid = 9, PaidDiamond = 5 });
            // Set before the shop component is added, like the products below, so all of it is in
            // place when the shop starts.
            GlobalObject.Instance.AgeCategory = Assets.Scripts.Core.AgeCategory.Over20;
            foreach (var product in new[] { "set_a", "gacha_b" })
            {
                // Each product gets 1,000,000 micros, which is 1 in its currency. The description
                // checked below reads 3000円, so the listed price does not come from these values.
                GooglePlayStore.SkuInfos.Add(new GoogleSkuInfo { productId = product, price = "¥", priceCurrencyCode = "JPY", priceAmountMicros = 1000000 });
            }
            new GameObject("LimitedShopManager").AddComponent<LimitedShopManager>();
            LimitedShopItemPrefabController item = null;
            // The row can appear before its text is set, so the wait also needs a filled
            // description. The lambda keeps the found row in item.
            Assert.True(Player.RunUntil(() => (item = UnityEngine.Object.FindObjectOfType<LimitedShopItemPrefabController>()) != null && item.Description.text != string.Empty, 10), "no set listed");
            var rows = UnityEngine.Object.FindObjectsOfType<LimitedShopPrefabController>();
            Assert.Equal(2, rows.Length);
            Assert.Single(rows, x => !x.Image.gameObject.activeSelf);
            Assert.Equal(string.Join(Environment.NewLine, "お得セットA", "3000円", "2000/05/31 23:59まで"), item.Description.text);
            Assert.True(item.BuyButton.interactable);
            GooglePlayStore.Purchases.Add(new GooglePurchase { productId = "set_a", orderId = "old" });
            // Only this second purchase carries a token, a signature and receipt JSON. The first
            // has just an order id.
            GooglePlayStore.Purchases.Add(new GooglePurchase { productId = "set_a", orderId = "GPA.2", purchaseToken = "token", signature = "sig", originalJson = "{}" });

            item.BuyButton.onClick.Invoke();
            var notice = NoticeManager.Instance.NoticeShortController;
            Assert.True(Player.RunUntil(() => notice.gameObject.activeSelf && notice.TitleText.text == "購入確認", 5), "no confirmation");
            HomeShopHost.PressOk(notice);

            // The purchase counts as done once the manager's purchased ids hold the product.
            Assert.True(Player.RunUntil(() => LimitedShopManager.Instance.PurchasedProductId.Contains("set_a"), 10), "no purchase");
            Assert.False(item.BuyButton.interactable);
            Assert.Equal(new long[] { 501 }, GlobalObject.Instance.UserEquipCharacters.Select(x => x.Id));
            Assert.Equal(125, GlobalObject.Instance.UserInfo.PaidDiamond);
            Assert.Empty(Player.Exceptions);
        }
    }
}

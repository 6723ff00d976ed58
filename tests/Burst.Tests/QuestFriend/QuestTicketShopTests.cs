/*
 * Tests the quest ticket shop, which is built on the quest-friend data and read once two of its
 * ticket rows show names. One test taps a ticket, confirms the exchange and checks the server
 * request, the diamond balance and the held count. It then checks that a second tap the same day
 * is refused without a second request. The other test checks that a diamond shortage shows a
 * notice and sends nothing.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Burst.Tests.QuestFriend
{
    /// <summary>
    /// The quest ticket shop: its tickets from the server, one exchange a day for diamonds, and a
    /// shortage sent to the diamond shop.
    /// </summary>
    public class QuestTicketShopTests : QuestFriendHost
    {

        /// <summary>
        /// Polls every frame, for up to 10 seconds, until exactly two controllers carry a non-empty
        /// name. It sorts the last array found by name, so the order does not depend on the order
        /// in which the rows were found.
        /// </summary>
        private static ShopQuestTicketItemPrefabController[] OpenShop()
        {
            BeginOnQuestFriendData();
            new GameObject("QuestTicketShop").AddComponent<QuestTicketShopManager>();
            ShopQuestTicketItemPrefabController[] items = null;
            // The assignment inside the predicate keeps the array from the frame that met the
            // condition, so it can be returned.
            Assert.True(Player.RunUntil(() => (items = UnityEngine.Object.FindObjectsOfType<ShopQuestTicketItemPrefabController>())
                .Count(x => !string.IsNullOrEmpty(x.ItemNameText.text)) == 2, 10), "no tickets");
            return items.OrderBy(x => x.ItemNameText.text).ToArray();
        }

        [Fact]
        public void ATicketIsExchangedForDiamondsOnceADay()
        {
            var ticket = OpenShop().Single(x => x.ItemNameText.text == "勇気の洞窟チケット");
            Assert.Equal("所持数：<color=white>2</color>", ticket.HasCountText.text);
            var notice = NoticeManager.Instance.NoticeShortController;

            // Invoking onClick directly opens the confirmation in the same call, which is why its
            // title is read without running frames.
            ticket.Button.onClick.Invoke();
            Assert.Equal("交換確認", notice.TitleText.text);
            Press(notice.OkButton);

            Assert.True(Player.RunUntil(() => notice.TitleText.text == "交換完了", 10), "no exchange");
            Assert.Equal(new[] { "/api/ShopApi/BuyQuestTicket 200" }, Requests("/api/ShopApi/BuyQuestTicket"));
            // The diamond balance falls to 2 after the exchange, and the held count goes from 2 to
            // 3.
            Assert.Equal(2, GlobalObject.Instance.UserInfo.Diamond);
            Assert.Equal("所持数：<color=white>3</color>", ticket.HasCountText.text);

            Press(notice.OkButton);
            // The predicate is never true, so this just lets 3.1 seconds of frames pass before the
            // second tap.
            Player.RunUntil(() => false, 3.1);
            ticket.Button.onClick.Invoke();
            Assert.Equal("交換不可", notice.TitleText.text);
            // Single proves that the refused exchange sent no second request.
            Assert.Single(Requests("/api/ShopApi/BuyQuestTicket"));
            Assert.Empty(Player.Exceptions);
        }

        [Fact]
        public void TooFewDiamondsOfferTheDiamondShopInstead()
        {
            var ticket = OpenShop().Single(x => x.ItemNameText.text == "勇気の塔チケット");

            ticket.Button.onClick.Invoke();

            var notice = NoticeManager.Instance.NoticeShortController;
            Assert.Equal("ダイヤ不足", notice.TitleText.text);
            Assert.Contains("ダイヤ所持数：<color=yellow>5</color>", notice.DetailText.text);
            Assert.Empty(Requests("/api/ShopApi/BuyQuestTicket"));
        }
    }
}

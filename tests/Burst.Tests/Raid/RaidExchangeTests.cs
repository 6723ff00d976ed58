/*
 * Tests the raid exchange shop, whose tokens and goods come from canned server answers. The test
 * checks the token row's labels and opens that token's goods. A tap on goods dearer than the held
 * tokens opens no notice. A tap on affordable goods opens a confirmation and sends no request
 * until OK is pressed. Closing the completion notice reloads the exchange scene.
 */
using System.Linq;
using Burst.Shared.Dto.Common;
using Burst.Shared.Dto.Raid;
using Burst.Tests.QuestFriend;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static Burst.Shared.Common.AppCode;

namespace Burst.Tests.Raid
{
    /// <summary>
    /// The raid exchange shop: the tokens held and their goods come from the server; goods the
    /// tokens pay for are exchanged after a confirmation, dearer goods can't be tapped.
    /// </summary>
    public class RaidExchangeTests : QuestFriendHost
    {
        /// <summary>
        /// Builds goods priced in token 3, which matches the token master's Id below, so the price
        /// label names that token. Each entry gives 5000 of the gold category.
        /// </summary>
        private static RaidExchangeMasterDto Goods(int id, int price, string name)
        {
            return new RaidExchangeMasterDto { Id = id, RaidCashId = 3, Price = price, GoodsItemDto = new ItemDto { EquipCategory = EquipCategory.ゴルド, ItemNum = 5000, Name = name } };
        }

        [Fact]
        public void ATokensGoodsAreListedAndOneItPaysForIsExchangedAfterTheConfirmation()
        {
            // The token holds 40, so the goods at 30 can be paid for and the goods at 50 cannot.
            var select = new RaidExchangeSelectDto
            {
                RaidState = RaidTutorialState.End,
                RaidCashMasterList = new[] { new RaidCashMasterDto { Id = 3, Name = "王のトークン", TotalCashCount = 40, CashLimitCount = 999, NormalWeekCashCount = 12, NormalWeekLimit = 100, RankingWeekCashCount = 5, RankingWeekLimit = 50 } },
                RaidExchangeMasterList = new[] { Goods(9, 30, "ゴルド袋"), Goods(10, 50, "ゴルド箱") },
            };
            // Each answer pairs an API path with the object to return and its type; the exchange
            // result is answered with null.
            BeginOnQuestFriendData(Answers(
                ("api/RaidApi/GetRaidExchangeList", select, typeof(RaidExchangeSelectDto)),
                ("api/RaidApi/RaidExchangeExecuteResult", null, null)));
            var manager = new GameObject("RaidExchange").AddComponent<UIRaidExchangeManager>();
            // The scene shows the home panel; the goods panel stays hidden until a token is chosen.
            manager.RaidSelectPanel.gameObject.SetActive(false);
            // Turning the home panel off and then on again makes its activation run once the goods
            // panel is already hidden.
            manager.RaidHomePanel.gameObject.SetActive(false);
            manager.RaidHomePanel.gameObject.SetActive(true);

            Assert.True(Player.RunUntil(() => manager.RaidCashMasterDtos != null, 10), "no exchange list");
            // The predicate is never true: half a second of frames lets the rows be built from the
            // list.
            Player.RunUntil(() => false, 0.5);
            var token = manager.RaidHomePanel.GetComponentsInChildren<RaidExchangePrefabController>(true).Single();
            // The expected labels are the total against the limit, the normal week's count against
            // its limit and the ranking week's count against its limit.
            Assert.Equal(("王のトークン", "40/999", "12/100", "5/50"), (token.CashNameLabel.text, token.CashCountLabel.text, token.CashWeekLabel.text, token.CashRankingLabel.text));

            token.CurrentButton.onClick.Invoke();
            Assert.True(Player.RunUntil(() => manager.RaidSelectPanel.gameObject.activeSelf, 10), "no goods");
            Player.RunUntil(() => false, 0.5);
            var goods = manager.RaidSelectPanel.GetComponentsInChildren<RaidGoodsPrefabController>(true);
            Assert.Equal(new[] { "王のトークン 30", "王のトークン 50" }, goods.Select(x => x.GoodsPriceLabel.text));
            Assert.Equal("5000 ゴルド", goods[0].GoodsNameLabel.text);

            // The dearer goods cost 50 against 40 held, so after 0.3 seconds no notice is showing.
            goods[1].CurrentButton.onClick.Invoke();
            Player.RunUntil(() => false, 0.3);
            Assert.False(NoticeManager.Instance.NoticeShortController.gameObject.activeSelf);
            goods[0].CurrentButton.onClick.Invoke();
            var confirm = NoticeManager.Instance.NoticeShortController;
            Assert.True(Player.RunUntil(() => confirm.gameObject.activeSelf, 10), "no confirmation");
            Assert.Equal("交換確認", confirm.TitleText.text);
            Assert.Contains("必要な王のトークン：<color=yellow>30</color>", confirm.DetailText.text);
            Assert.Empty(Requests("/api/RaidApi/RaidExchangeExecuteResult"));
            Press(confirm.OkButton);

            var done = NoticeManager.Instance.NoticeShortController;
            Assert.True(Player.RunUntil(() => done.gameObject.activeSelf && done.TitleText.text == "交換完了", 10), "no exchange");
            Assert.Equal(new[] { "/api/RaidApi/RaidExchangeExecuteResult 200" }, Requests("/api/RaidApi/RaidExchangeExecuteResult"));
            Press(done.OkButton);
            // The reload is seen in the player's record of scene loads.
            Assert.True(Player.RunUntil(() => Player.SceneLoads.Contains("RaidExchangeScene"), 10), "no reload");
        }
    }
}

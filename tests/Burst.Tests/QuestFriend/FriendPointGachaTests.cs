/*
 * Checks the friend point gacha buy controller in two ways. The repeat button is set up from the
 * points the signed-in player holds. A single draw is confirmed on the notice, answered by the
 * server and carried into the result data before the result scene loads.
 */
using System.Linq;
using Burst.Shared.Dto.Character;
using Burst.Shared.Dto.Gacha;
using Burst.Shared.Dto.User;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static Burst.Shared.Common.AppCode;

namespace Burst.Tests.QuestFriend
{
    /// <summary>
    /// The friend point gacha's buy button: how many draws the points allow, and a draw sent to
    /// the server whose result is carried to the result scene.
    /// </summary>
    public class FriendPointGachaTests : QuestFriendHost
    {
        /// <summary>
        /// Each draw costs UseNum, 200 friend points, which fixes the draw counts the rows below
        /// expect.
        /// </summary>
        private static readonly GachaMasterDto Master = new GachaMasterDto { GachaId = 1, OpenId = 11, GachaType = GachaType.FriendPoint, Name = "フレンドガチャ", UseNum = 200 };

        /// <summary>
        /// 1000 points buy five draws costing 1000; 5000 would buy 25 but the button stops at ten,
        /// costing 2000; 300 buy only one draw, so the button is disabled and shows the ten-draw
        /// text and cost.
        /// </summary>
        [Theory]
        [InlineData(1000, 5, true, "もう一度5回ガチャる", "1000フレンドポイント")]
        [InlineData(5000, 10, true, "もう一度10回ガチャる", "2000フレンドポイント")]   // ten at most
        [InlineData(300, 10, false, "もう一度10回ガチャる", "2000フレンドポイント")]   // one draw is no repeat
        public void TheRepeatButtonOffersAsManyDrawsAsThePointsAllow(int points, int count, bool enabled, string text, string cost)
        {
            BeginOnQuestFriendData();
            GlobalObject.Instance.UserInfo.GachaPoint = points;
            var buy = new GameObject("FriendGachaBuy").AddComponent<UIGachaBuyFriendPointController>();
            buy.IsRepeat = true;

            buy.SetMulti(Master);

            Assert.Equal(enabled, buy.IsButtonEnable);
            Assert.Equal(enabled, buy.Button.interactable);
            Assert.Equal(text, buy.ButtonText.text);
            Assert.Equal(cost, buy.UseNumText.text);
            Assert.Contains(count + "回", text);
        }

        [Fact]
        public void AConfirmedDrawTakesTheServersResultToTheResultScene()
        {
            var result = new GachaResultDto
            {
                GachaMaster = Master, GachaType = GachaType.FriendPoint,
                GetItems = new[] { new GachaGetItemDto { ItemName = "剣士", EquipCategory = EquipCategory.キャラクター, EquipId = 7, Num = 1, UserEquipCharacterId = 900 } },
                UserInfo = new UserInfoDto { Uid = Uid, GachaPoint = 800, FreeDiamond = 5 },
                GetUserEquipCharacters = new[] { new UserEquipCharacterDto { Id = 900, Uid = Uid, CharacterId = 7, CharacterMasterDto = new CharacterMasterDto { Id = 7, Name = "剣士", Rarity = 3, Cost = 5 } } }
            };
            // The data folder answers the Execute path with this result, signed as GachaResultDto.
            BeginOnQuestFriendData(Answers(("api/GachaApi/Execute", result, typeof(GachaResultDto))));
            var buy = new GameObject("FriendGachaBuy").AddComponent<UIGachaBuyFriendPointController>();
            buy.Set(Master);
            Player.Step();

            buy.Button.onClick.Invoke();
            var notice = NoticeManager.Instance.NoticeShortController;
            Assert.Equal("フレンドガチャ1回", notice.TitleText.text);
            Press(notice.OkButton);

            Assert.True(Player.RunUntil(() => Player.SceneLoads.Contains("GachaResultScene"), 10), "no result scene");
            // Exactly one Execute request, answered with 200, is made for the confirmed draw.
            Assert.Equal(new[] { "/api/GachaApi/Execute 200" }, Requests("/api/GachaApi/Execute"));
            // 800 is the answer's point balance, replacing the 1000 set at sign-in; the character
            // list likewise takes the answer's one character.
            Assert.Equal(800, GlobalObject.Instance.UserInfo.GachaPoint);
            Assert.Equal(new long[] { 900 }, GlobalObject.Instance.UserEquipCharacters.Select(x => x.Id));
            // The result scene reads the drawn items from GachaResultData, so the answer must be
            // stored there.
            Assert.Equal("剣士", GachaResultData.GetResultData().GachaResult.GetItems.Single().ItemName);
        }
    }
}

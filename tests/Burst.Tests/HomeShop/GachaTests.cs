using System;
using System.Linq;
using Burst.Shared.Common;
using Burst.Shared.Dto.Character;
using Burst.Shared.Dto.User;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Burst.Tests.HomeShop
{
    public class GachaTests : IDisposable
    {
        public void Dispose()
        {
            HomeShopHost.End();
        }

        /// <summary>The gacha scene with its buttons: a single and a ten draw of each kind.</summary>
        private static UIGachaManager OpenGacha(AppCode.GachaType type, UserInfoDto userInfo)
        {
            HomeShopHost.StartSignedIn(userInfo);
            GlobalObject.Instance.GachaType = type;
            var scene = new GameObject("UIGachaManager");
            scene.SetActive(false);
            var gacha = scene.AddComponent<UIGachaManager>();
            gacha.GachaBuyButtonControllers = new[] { 1, 10 }.Select(count =>
            {
                var button = new GameObject("Diamond" + count).AddComponent<UIGachaBuyDiamondController>();
                button.ExecuteCount = count;
                return button;
            }).ToArray();
            gacha.FriendGachaBuyButtonControllers = new[] { "Single", "Multi" }.Select(name => new GameObject("Friend" + name).AddComponent<UIGachaBuyFriendPointController>()).ToArray();
            scene.SetActive(true);
            Assert.True(Player.RunUntil(() => gacha.GachaMaster != null && gacha.GachaBuyButtonControllers.All(x => x.Button.enabled), 10), "no gacha");
            Player.Step();
            return gacha;
        }

        /// <summary>
        /// A confirmed ten draw goes to the result scene with the server's result; the balances
        /// and the drawn character are the server's.
        /// </summary>
        [Fact]
        public void TenDiamondDrawGoesToTheResultWithTheServersBalances()
        {
            var gacha = OpenGacha(AppCode.GachaType.Diamond, new UserInfoDto { Uid = 9, FreeDiamond = 250, PaidDiamond = 100, MaxCharacterCount = 100 });
            Assert.Equal("ダイヤガチャ", GlobalNavigatorSettings.Instance.PageTitle);

            gacha.GachaBuyButtonControllers[1].Button.onClick.Invoke();
            var notice = NoticeManager.Instance.NoticeShortController;
            Assert.True(Player.RunUntil(() => notice.gameObject.activeSelf, 5), "no confirmation");
            Assert.Equal("ダイヤガチャ10回", notice.TitleText.text);
            Assert.StartsWith("ダイヤ300個を消費して", notice.DetailText.text);
            HomeShopHost.PressOk(notice);

            Assert.True(Player.RunUntil(() => HomeShopHost.LoadedScene == "GachaResultScene", 10), "no result scene");
            var result = GachaResultData.GetResultData().GachaResult;
            Assert.Equal("剣士", result.GetItems.Single().ItemName);
            Assert.Equal(50, GlobalObject.Instance.UserInfo.Diamond);
            Assert.Equal(new long[] { 7001 }, GlobalObject.Instance.UserEquipCharacters.Select(x => x.Id));
            Assert.Empty(Player.Exceptions);
        }

        /// <summary>Without the diamonds for the draw, the notice offers the shop instead.</summary>
        [Fact]
        public void ShortOfDiamondsOffersTheShop()
        {
            var gacha = OpenGacha(AppCode.GachaType.Diamond, new UserInfoDto { Uid = 9, FreeDiamond = 250, PaidDiamond = 49, MaxCharacterCount = 100 });

            gacha.GachaBuyButtonControllers[1].Button.onClick.Invoke();

            var notice = NoticeManager.Instance.NoticeShortController;
            Assert.True(Player.RunUntil(() => notice.gameObject.activeSelf, 5), "no notice");
            Assert.Equal("ダイヤ不足", notice.TitleText.text);
            Assert.Contains("ダイヤ所持数：<color=yellow>299</color>", notice.DetailText.text);
        }

        /// <summary>
        /// The friend point multi draw takes as many draws as the points pay for, at most ten;
        /// with one or none affordable it shows ten and stays off.
        /// </summary>
        [Theory]
        [InlineData(29, 10, false)]
        [InlineData(59, 10, false)]
        [InlineData(95, 3, true)]
        [InlineData(400, 10, true)]
        public void FriendPointMultiDrawTakesTheAffordableDrawsUpToTen(int points, int count, bool enabled)
        {
            var gacha = OpenGacha(AppCode.GachaType.FriendPoint, new UserInfoDto { Uid = 9, GachaPoint = points, MaxCharacterCount = 100 });

            var multi = gacha.FriendGachaBuyButtonControllers[1];
            Assert.Equal(count + "回" + Environment.NewLine + "ガチャる", multi.ButtonText.text);
            Assert.Equal(enabled, multi.IsButtonEnable);
            Assert.Equal(enabled, multi.Button.interactable);
            Assert.Equal(points.ToString(), gacha.CurrentFriendPointText.text);
        }

        /// <summary>
        /// A draw with more characters than the box holds offers the box extension instead; with
        /// the diamonds for it and confirmed, the server's new limit and balances are taken.
        /// </summary>
        [Fact]
        public void DrawWithAnOverfullBoxExtendsTheBoxByTheServersAnswer()
        {
            var over = OpenOverfullBox(10);
            Assert.Equal("所持上限オーバー", over.TitleText.text);
            Assert.EndsWith("所持数 <color=yellow>2</color>/1", over.DetailText.text);
            Assert.Equal("BOX拡張", over.OtherButtonText.text);
            over.OtherButton.onClick.Invoke();
            over.OnHideEnd();

            var notice = NoticeManager.Instance.NoticeShortController;
            Assert.True(Player.RunUntil(() => notice.gameObject.activeSelf, 5), "no confirmation");
            Assert.EndsWith("キャラクターBOXを5枠拡張しますか？", notice.DetailText.text);
            HomeShopHost.PressOk(notice);

            Assert.True(Player.RunUntil(() => notice.gameObject.activeSelf && notice.DetailText.text.Contains("現在"), 5), "no result");
            Assert.EndsWith("現在のキャラクターBOX：1→<color=yellow>6</color>", notice.DetailText.text);
            Assert.Equal(6, GlobalObject.Instance.UserInfo.MaxCharacterCount);
            Assert.Equal(7, GlobalObject.Instance.UserInfo.Diamond);
            Assert.Empty(Player.Exceptions);
        }

        /// <summary>The diamond gacha with two characters in a box of one; a draw tapped opens the box-over notice.</summary>
        private static CharacterOverNoticeShortController OpenOverfullBox(int diamonds)
        {
            var gacha = OpenGacha(AppCode.GachaType.Diamond, new UserInfoDto { Uid = 9, FreeDiamond = diamonds / 2, PaidDiamond = diamonds - diamonds / 2, MaxCharacterCount = 1 });
            GlobalObject.Instance.UserEquipCharacters = new long[] { 1, 2 }.Select(id => new UserEquipCharacterDto { Id = id, CharacterMasterDto = new CharacterMasterDto() }).ToArray();
            var over = new GameObject("CharacterOverNoticeManager").AddComponent<CharacterOverNoticeManager>().CharacterOverNoticeShortController;
            Player.Step();
            gacha.GachaBuyButtonControllers[0].Button.onClick.Invoke();
            return over;
        }

        /// <summary>Short of the three diamonds, the box extension offers the shop and asks nothing of the server.</summary>
        [Fact]
        public void BoxExtensionShortOfDiamondsOffersTheShop()
        {
            var over = OpenOverfullBox(2);
            var overlay = GlobalNavigatorOverlayManager.Instance;
            Player.Step();
            over.OtherButton.onClick.Invoke();
            over.OnHideEnd();

            var notice = NoticeManager.Instance.NoticeShortController;
            Assert.True(Player.RunUntil(() => notice.gameObject.activeSelf, 5), "no notice");
            Assert.Equal("ダイヤ不足", notice.TitleText.text);
            Assert.EndsWith("（ダイヤ所持数：<color=yellow>2</color>個）", notice.DetailText.text);
            HomeShopHost.PressOk(notice);
            Assert.True(overlay.AgeVerificationPanelController.gameObject.activeSelf);
            Assert.Equal(1, GlobalObject.Instance.UserInfo.MaxCharacterCount);
        }
    }
}

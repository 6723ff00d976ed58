using System;
using Burst.Shared.Dto.User;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Burst.Tests.HomeShop
{
    public class ApRecoveryTests : IDisposable
    {
        public void Dispose()
        {
            HomeShopHost.End();
        }

        /// <summary>
        /// As the quest screen does: the recovery is confirmed, the server's result adds a full
        /// gauge to the AP held and takes the diamond balance the server reports.
        /// </summary>
        [Fact]
        public void ConfirmedRecoveryAddsAFullGaugeAndTakesTheServersDiamonds()
        {
            HomeShopHost.StartSignedIn(new UserInfoDto { ActionPoint = 4, MaxActionPoint = 60, FreeDiamond = 2, PaidDiamond = 5 });
            var recoverAp = new GameObject("RecoverAp").AddComponent<RecoverApController>();
            var notice = NoticeManager.Instance.NoticeShortController;

            Assert.True(recoverAp.CheckDiamond());
            recoverAp.ConfirmRecoveryAp();
            Assert.True(Player.RunUntil(() => notice.gameObject.activeSelf, 5), "no confirmation");
            Assert.Equal("AP回復", notice.TitleText.text);
            HomeShopHost.PressOk(notice);

            Assert.True(Player.RunUntil(() => notice.gameObject.activeSelf && notice.TitleText.text == "AP全回復完了！", 10), "no result notice");
            var userInfo = GlobalObject.Instance.UserInfo;
            Assert.Equal(64, userInfo.ActionPoint);
            Assert.Equal(1, userInfo.FreeDiamond);
            Assert.Equal(3, userInfo.PaidDiamond);
            Assert.True(ActionPointHealer.Enable);
            Assert.Empty(Player.Exceptions);
        }

        /// <summary>
        /// Over time the healer takes the AP the server has healed, once a heal interval, on the
        /// scenes that show AP and only while enabled.
        /// </summary>
        [Theory]
        [InlineData("HomeScene", true, 42)]
        [InlineData("HomeScene", false, 4)]
        [InlineData("QuestSelectScene", true, 4)]
        public void HealerTakesTheServersApOnceAnInterval(string scene, bool enable, int actionPoint)
        {
            HomeShopHost.StartSignedIn(new UserInfoDto { ActionPoint = 4, MaxActionPoint = 60 });
            GlobalNavigatorController.Instance.LoadScene(scene);
            Assert.True(Player.RunUntil(() => HomeShopHost.LoadedScene == scene, 10), "no load");
            new GameObject("ActionPointHealer").AddComponent<ActionPointHealer>();
            ActionPointHealer.Enable = enable;
            // The 3 minute interval passes in about a second; the request then takes real time.
            var start = Time.time;
            Player.ClockRate = 200;
            Assert.True(Player.RunUntil(() => Time.time >= start + 180, 10), "no interval");
            Player.ClockRate = 1;
            HomeShopHost.Wait(0.5);

            Assert.Equal(actionPoint, GlobalObject.Instance.UserInfo.ActionPoint);
        }

        /// <summary>Fewer than 3 diamonds: no recovery is offered, the notice leads to the shop.</summary>
        [Theory]
        [InlineData(0, 2, false)]
        [InlineData(1, 1, false)]
        [InlineData(3, 0, true)]
        public void RecoveryNeedsThreeDiamonds(int free, int paid, bool enough)
        {
            HomeShopHost.StartSignedIn(new UserInfoDto { FreeDiamond = free, PaidDiamond = paid });
            var recoverAp = new GameObject("RecoverAp").AddComponent<RecoverApController>();

            Assert.Equal(enough, recoverAp.CheckDiamond());
            var notice = NoticeManager.Instance.NoticeShortController;
            Assert.Equal(!enough, Player.RunUntil(() => notice.gameObject.activeSelf && notice.TitleText.text == "ダイヤ不足", 1));

            // Its button turns the healer off only while a recovery is being confirmed.
            ActionPointHealer.Enable = true;
            Player.Step();
            recoverAp.Button.onClick.Invoke();
            Assert.Equal(!enough, ActionPointHealer.Enable);
        }
    }
}

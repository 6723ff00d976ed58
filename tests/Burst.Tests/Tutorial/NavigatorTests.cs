using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Core;
using Burst.Shared.Dto.User;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static Burst.Shared.Common.AppCode;

namespace Burst.Tests.Tutorial
{
    public class NavigatorTests : TutorialHost
    {
        private static TutorialStateManager Guide(TutorialState status)
        {
            BeginOnTutorialData();
            GlobalObject.Instance.TutorialUser = new TutorialUserDto { TutorialStatus = status };
            var guide = new GameObject("TutorialStateManager").AddComponent<TutorialStateManager>();
            Player.Step();
            return guide;
        }

        private static void Tap()
        {
            Player.Step();
            Player.Tap();
            Player.Step();
            Player.Step();
        }

        /// <summary>
        /// The guide's first steps after the battle: input is locked, each tap brings the next line
        /// (a second later the tap prompt shows), and after the third line the diamond gacha's step
        /// takes over and, after its line, gives the footer's gacha button back.
        /// </summary>
        [Fact]
        public void TheGachaStepsTalkTheirLinesThenGiveTheGachaButtonBack()
        {
            var guide = Guide(TutorialState.Gacha);
            var subMenu = GlobalNavigatorSubMenuManager.Instance;
            Player.Step();
            subMenu.FooterGachaButton.enabled = false;
            var balloon = guide.BalloonController;

            guide.StartTutorial(ClientTutorialState.ホームからダイヤガチャへサブメニュー開く);

            Assert.False(GlobalNavigatorController.Instance.GlobalNavigatorCanvasGroup.interactable);
            Assert.False(guide.IsTapEffect);
            var lines = new List<string>();
            for (var i = 0; i < 3; i++)
            {
                Tap();
                lines.Add(balloon.VoiceBalloonText.text.Split(Environment.NewLine)[0]);
                Assert.False(balloon.TapTransform.gameObject.activeSelf);
                Wait(1.1f);
                Assert.True(balloon.TapTransform.gameObject.activeSelf);
            }

            Assert.Equal(new[] { "バトルの基本チュートリアル、お疲れ様でした。", "クリア報酬として強力なキャラクターが", "フッターメニューにあるガチャボタンを" }, lines);
            Tap();
            Tap();
            Assert.Equal("続いてダイヤガチャボタンをタップしてください。", balloon.VoiceBalloonText.text);
            Assert.False(subMenu.FooterGachaButton.enabled);
            Wait(1.1f);
            Tap();
            Assert.True(subMenu.FooterGachaButton.enabled);
            Assert.False(guide.ArrowController.gameObject.activeSelf);
        }

        /// <summary>
        /// The raid tutorial's last step: after its line the balloon goes, the server is told the
        /// tutorial is over and the raid exchange is loaded (its back button leads to the raids).
        /// </summary>
        [Fact]
        public void TheRaidTutorialsLastStepTellsTheServerAndOpensTheRaidExchange()
        {
            var guide = Guide(TutorialState.End);

            var balloon = guide.BalloonController;
            guide.StartTutorial(ClientTutorialState.レイド景品選択);
            Tap();
            Assert.StartsWith("一定数のトークンアイテムと引き換えに", balloon.VoiceBalloonText.text);
            Assert.Empty(Requests("/api/UserInfoApi/UpdateTutorialStatusEnd"));

            Assert.True(Player.RunUntil(() => Player.SceneLoads.Contains("RaidExchangeScene"), 10), "no raid exchange");
            Assert.False(balloon.gameObject.activeSelf);
            Assert.Equal(new[] { "/api/UserInfoApi/UpdateTutorialStatusEnd 200" }, Requests("/api/UserInfoApi/UpdateTutorialStatusEnd"));
            Assert.True(Player.RunUntil(() => guide == null, 5), "the guide stayed");
            Assert.DoesNotContain("RaidModeScene", Player.SceneLoads);
        }

        /// <summary>A raid step that only the raid screen's own state leads to has no guide of its own.</summary>
        [Theory]
        [InlineData(ClientTutorialState.レイドステージ選択)]
        [InlineData(ClientTutorialState.レイドパーティ選択)]
        public void AStepWithoutItsOwnGuideIsRefused(ClientTutorialState state)
        {
            var guide = Guide(TutorialState.End);

            Assert.Throws<InvalidOperationException>(() => guide.StartTutorial(state));
        }
    }
}

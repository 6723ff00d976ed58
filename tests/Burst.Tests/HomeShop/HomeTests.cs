using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using Burst.Shared.Common;
using Burst.Shared.Dto.User;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Burst.Tests.HomeShop
{
    public class HomeTests : IDisposable
    {
        /// <summary>Home plays its music: the player's music state goes back to none, as at a fresh start.</summary>
        public void Dispose()
        {
            HomeShopHost.End();
            foreach (var name in new[] { "_playingBgm", "_preparingBgm", "_playingGroup", "Source" })
            {
                typeof(BgmController).GetField(name, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).SetValue(null, null);
            }

            foreach (var name in new[] { "BgmObjects", "_loadedClip" })
            {
                ((IDictionary)typeof(BgmController).GetField(name, BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Clear();
            }
        }

        private static UIHomeManager OpenHome(UserInfoDto userInfo)
        {
            HomeShopHost.StartSignedIn(userInfo);
            // The home scene: its login bonus dialogs, and the comeback list, hidden until opened.
            new GameObject("LoginBonusManager").AddComponent<LoginBonusManager>();
            var home = new GameObject("UIHomeManager").AddComponent<UIHomeManager>();
            home.ComebackLoginBonusListController.gameObject.SetActive(false);
            // The comeback button sits in its own frame, which home shows only for a comeback.
            home.ComebackLoginBonusListButton.transform.SetParent(new GameObject("ComebackFrame").transform, false);
            return home;
        }

        /// <summary>
        /// Home takes AP, friends and news from the server's home data, badges the mail button,
        /// and opens the queued helper notice; its OK credits the points, capped at 99999999.
        /// </summary>
        [Fact]
        public void HomeShowsTheServersHomeDataAndCreditsHelperPointsUpToTheCap()
        {
            var home = OpenHome(new UserInfoDto { Uid = 5, ActionPoint = 1, MaxActionPoint = 50, GachaPoint = 99999990 });

            var notice = NoticeManager.Instance.NoticeShortController;
            Assert.True(Player.RunUntil(() => notice.gameObject.activeSelf, 20), "no notice");
            Assert.Equal(37, GlobalObject.Instance.UserInfo.ActionPoint);
            Assert.Equal(new[] { 7, 8 }, GlobalObject.Instance.FriendUids);
            Assert.True(home.MailButton.GetComponent<Animator>().GetBool("Badge"));
            Assert.False(home.PresentBoxButton.GetComponent<Animator>().GetBool("Badge"));
            Assert.Equal("助っ人として選択されました", notice.TitleText.text);
            Assert.Contains("99999990→<color=yellow>99999999</color>", notice.DetailText.text);

            HomeShopHost.PressOk(notice);

            Assert.Equal(99999999, GlobalObject.Instance.UserInfo.GachaPoint);
            Assert.True(ActionPointHealer.Enable);
            Assert.Empty(Player.Exceptions);
        }

        /// <summary>
        /// The battle menu takes the server's notices: the raid with its deck monitors red, the
        /// closed arena grey, a quest or raid notice badges the battle button. Opened, the panel
        /// rises and shows both notices without the badge; closed, it drops and the badge is back.
        /// </summary>
        [Fact]
        public void BattleMenuShowsTheServersBattleNotices()
        {
            var home = OpenHome(new UserInfoDto { Uid = 5 });
            var menu = home.UIHomeBattleMenuController;
            menu.BattleMenuPanel.transform.localPosition = new Vector3(0f, -400f);
            menu.UIHomeBattleNoticePrefabControllers = new[] { "Quest", "Raid" }.Select(x => new GameObject(x).AddComponent<UIHomeBattleNoticePrefabController>()).ToArray();
            var badge = menu.BattleButton.GetComponent<Animator>();

            Assert.True(Player.RunUntil(() => badge.GetBool("Badge"), 20), "no badge");
            Assert.Equal(Color.red, menu.RaidButtonMonitorImage.color);
            Assert.Equal(Color.gray, menu.ArenaButtonMonitorImage.color);
            Assert.False(menu.ArenaButton.enabled);
            Assert.True(menu.QuestButton.enabled);
            Assert.Equal(3, GlobalObject.Instance.UseRaidBattleDeck.DeckId);

            menu.BattleButton.onClick.Invoke();
            Assert.True(Player.RunUntil(() => !menu.BattleButton.interactable, 5), "not opened");
            Assert.False(badge.GetBool("Badge"));
            Assert.Equal(0f, menu.BattleMenuPanel.transform.localPosition.y);
            Assert.Equal(new[] { "イベント開催中", "ボス出現中" }, menu.UIHomeBattleNoticePrefabControllers.Select(x => x.Text.text));

            menu.CloseButton.onClick.Invoke();
            Assert.True(Player.RunUntil(() => menu.BattleButton.interactable, 5), "not closed");
            Assert.Equal(-400f, menu.BattleMenuPanel.transform.localPosition.y);
            Assert.True(badge.GetBool("Badge"));
            Assert.All(menu.UIHomeBattleNoticePrefabControllers, x => Assert.False(x.gameObject.activeSelf));
            Assert.Empty(Player.Exceptions);
        }

        /// <summary>
        /// In the tutorial, home goes by the server's tutorial state: the party step goes on in
        /// the fusion scene without showing home, and a state home has no step for goes back to
        /// the top.
        /// </summary>
        [Theory]
        [InlineData(AppCode.TutorialState.PartyMemberChange, "PartyFusionScene", null)]
        [InlineData(AppCode.TutorialState.InputNickname, "TopScene", "TOPへ")]
        public void TutorialStateDecidesWhereHomeGoes(AppCode.TutorialState state, string scene, string okText)
        {
            var home = OpenHome(new UserInfoDto { Uid = 5 });
            GlobalObject.Instance.TutorialUser.TutorialStatus = state;
            new GameObject("TutorialStateManager").AddComponent<TutorialStateManager>();

            if (okText != null)
            {
                var notice = NoticeManager.Instance.NoticeShortController;
                Assert.True(Player.RunUntil(() => notice.gameObject.activeSelf, 20), "no notice");
                Assert.Equal(okText, notice.OKButtonText.text);
                HomeShopHost.PressOk(notice);
            }

            Assert.True(Player.RunUntil(() => HomeShopHost.LoadedScene == scene, 20), "no load of " + scene);
            Assert.False(ActionPointHealer.Enable);
        }
    }
}

using System;
using System.Reflection;
using Burst.Shared.Dto.Configuration;
using Burst.Shared.Dto.User;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Burst.Tests.HomeShop
{
    public class GlobalMenuTests : IDisposable
    {
        public void Dispose()
        {
            HomeShopHost.End();
        }

        /// <summary>The navigator's sub menus as the scene holds them: closed, over a tinted backdrop.</summary>
        private static GlobalNavigatorSubMenuManager OpenNavigator(UserInfoDto userInfo)
        {
            HomeShopHost.StartSignedIn(userInfo);
            var menus = GlobalNavigatorSubMenuManager.Instance;
            // The scene tints the backdrop, whose colour the sub menus take when they wake.
            menus.Background.color = new Color(0.2f, 0.4f, 0.6f, 0.8f);
            typeof(GlobalNavigatorSubMenuManager).GetMethod("Awake", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(menus, null);
            // The scene holds the sub menus closed.
            foreach (var panel in new[] { menus.PartyPanel, menus.ShopPanel, menus.GachaPanel, menus.FriendsPanel, menus.TeamPanel, menus.Background.gameObject })
            {
                panel.SetActive(false);
            }
            Player.Step();
            return menus;
        }

        /// <summary>
        /// A footer menu opens its sub menu over a backdrop with its button tinted; another footer
        /// menu closes the first before it opens; its own button again closes it and the backdrop.
        /// </summary>
        [Fact]
        public void FooterMenusOpenTheirSubMenusOneAtATime()
        {
            var menus = OpenNavigator(new UserInfoDto { Uid = 9 });
            var tint = new Color(0.2f, 0.4f, 0.6f, 1f);

            menus.FooterPartyButton.onClick.Invoke();
            HomeShopHost.Wait(0.8);
            Assert.True(menus.PartyPanel.activeSelf);
            Assert.True(menus.IsActiveBackground);
            Assert.Equal(tint, menus.PartyButtonImage.color);

            menus.FooterShopButton.onClick.Invoke();
            HomeShopHost.Wait(0.8);
            Assert.False(menus.PartyPanel.activeSelf);
            Assert.Equal(Color.white, menus.PartyButtonImage.color);
            Assert.True(menus.ShopPanel.activeSelf);
            Assert.Equal(tint, menus.ShopButtonImage.color);

            menus.FooterShopButton.onClick.Invoke();
            HomeShopHost.Wait(0.8);
            Assert.False(menus.ShopPanel.activeSelf);
            Assert.False(menus.Background.gameObject.activeSelf);
            Assert.Equal(Color.white, menus.ShopButtonImage.color);
            Assert.Empty(Player.Exceptions);
        }

        /// <summary>
        /// The header's back button runs the back action that a scene was loaded with; on a scene
        /// loaded without one it goes back to the scene before, as the back key does.
        /// </summary>
        [Fact]
        public void TheBackButtonRunsTheLoadsBackActionOrGoesBack()
        {
            HomeShopHost.StartSignedIn(new UserInfoDto { Uid = 9 });
            var navigator = GlobalNavigatorController.Instance;
            Action<string> titled = scene => GlobalNavigatorSettings.Instance.PageTitle = scene;
            Player.SceneLoadRequested += titled;
            try
            {
                var backs = 0;
                navigator.LoadScene("HelpScene", 0, () => backs++);
                Assert.True(Player.RunUntil(() => HomeShopHost.LoadedScene == "HelpScene" && !navigator.IsLoading, 10));
                navigator.BackButton.onClick.Invoke();
                Assert.Equal(1, backs);

                GlobalSceneHistory.AddHistory("HelpScene");
                navigator.LoadScene("DataTransferScene");
                Assert.True(Player.RunUntil(() => HomeShopHost.LoadedScene == "DataTransferScene" && !navigator.IsLoading, 10));
                navigator.BackButton.onClick.Invoke();
                Assert.True(Player.RunUntil(() => HomeShopHost.LoadedScene == "HelpScene", 10), "no way back");
            }
            finally
            {
                Player.SceneLoadRequested -= titled;
            }
        }

        /// <summary>A load with a delay keeps the scene before until the delay has passed.</summary>
        [Fact]
        public void ADelayedLoadActivatesItsSceneAfterTheDelay()
        {
            HomeShopHost.StartSignedIn(new UserInfoDto { Uid = 9 });
            GlobalNavigatorController.Instance.LoadScene("HelpScene", 0.5f);

            HomeShopHost.Wait(0.2);
            Assert.Equal("TopScene", HomeShopHost.LoadedScene);
            Assert.True(Player.RunUntil(() => HomeShopHost.LoadedScene == "HelpScene", 10), "no load");
        }

        /// <summary>The friends menu's trade opens from the settings' rank on; below it the player is told the rank.</summary>
        [Theory]
        [InlineData(4, false)]
        [InlineData(5, true)]
        public void TradeOpensFromTheSettingsRank(int rank, bool opens)
        {
            var menus = OpenNavigator(new UserInfoDto { Uid = 9, Rank = rank });
            GlobalObject.Instance.SettingsItem = new FlexibleAppSettingsItem { TradeCanRank = 5 };

            menus.TradeButton.onClick.Invoke();

            var notice = NoticeManager.Instance.NoticeShortController;
            Assert.Equal(opens, Player.RunUntil(() => HomeShopHost.LoadedScene == "TradeScene", 2));
            Assert.Equal(!opens, notice.gameObject.activeSelf);
            if (!opens)
            {
                Assert.Equal("トレード制限中", notice.TitleText.text);
                Assert.StartsWith("ランクが5になるまで", notice.DetailText.text);
            }
        }
    }
}

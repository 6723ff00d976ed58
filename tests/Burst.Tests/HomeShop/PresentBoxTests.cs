/*
 * Checks the present box against server answers. OpenPresentBox signs in a player with 500 gold,
 * adds the manager and waits for two gifts. One test claims a single gift. The other goes to the
 * history and back before claiming all, and checks the notice, the list count and the empty-state
 * panels.
 */
using System;
using System.Linq;
using Burst.Shared.Dto.User;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Burst.Tests.HomeShop
{
    public class PresentBoxTests : IDisposable
    {
        public void Dispose()
        {
            HomeShopHost.End();
        }

        private static UIPresentBoxManager OpenPresentBox()
        {
            HomeShopHost.StartSignedIn(new UserInfoDto { Uid = 9, Gold = 500 });
            var presentBox = new GameObject("UIPresentBoxManager").AddComponent<UIPresentBoxManager>();
            Assert.True(Player.RunUntil(() => presentBox.UIScrollViewController.ContentCount == 2, 10), "no presents listed");
            // One more frame after both gifts are listed, so their rows are ready to be tapped.
            Player.Step();
            return presentBox;
        }

        /// <summary>
        /// A claimed gift leaves the list; the player's info becomes the server's, and the notice
        /// names the gift.
        /// </summary>
        [Fact]
        public void ClaimedGiftLeavesTheListAndTheServersInfoIsTaken()
        {
            var presentBox = OpenPresentBox();
            Assert.True(presentBox.GetMultiButton.enabled);
            // Found by its title, since the two rows have no fixed order.
            var gold = UnityEngine.Object.FindObjectsOfType<UIPresentPrefabController>().Single(x => x.TitleText.text == "ゴルド1000");

            gold.Button.onClick.Invoke();

            var notice = NoticeManager.Instance.NoticeShortController;
            Assert.True(Player.RunUntil(() => notice.gameObject.activeSelf, 10), "no notice");
            Assert.Equal("受け取り完了", notice.TitleText.text);
            Assert.Equal("ゴルド1000を" + Environment.NewLine + "受け取りました。", notice.DetailText.text);
            // The starting 500 gold plus this gift's 1000.
            Assert.Equal(1500, GlobalObject.Instance.UserInfo.Gold);
            // Two gifts were listed, and the claimed one has left the list.
            Assert.Equal(1, presentBox.UIScrollViewController.ContentCount);
            Assert.Empty(Player.Exceptions);
        }

        /// <summary>
        /// After a look at the history, claiming all removes the gifts the server names, shows
        /// the empty panel once none is left, and reports the count with the server's message
        /// below it.
        /// </summary>
        [Fact]
        public void ClaimingAllEmptiesTheBoxAndReportsTheCount()
        {
            var presentBox = OpenPresentBox();
            presentBox.SwitchPanelButton.onClick.Invoke();
            // Showing history switches the button's text to the box's name. The history also holds
            // two entries here.
            Assert.True(Player.RunUntil(() => presentBox.SwitchPanelButtonText.text == "プレゼントBOX" && presentBox.UIScrollViewController.ContentCount == 2, 10), "no history");
            HomeShopHost.Wait(2.1); // the switch button takes a tap every 2 s
            presentBox.SwitchPanelButton.onClick.Invoke();
            Assert.True(Player.RunUntil(() => presentBox.SwitchPanelButtonText.text == "受け取り履歴" && presentBox.UIScrollViewController.ContentCount == 2, 10), "no gifts");
            // One more frame after the gifts are listed again, before claim-all is tapped.
            Player.Step();

            presentBox.GetMultiButton.onClick.Invoke();

            var notice = NoticeManager.Instance.NoticeShortController;
            Assert.True(Player.RunUntil(() => notice.gameObject.activeSelf, 10), "no notice");
            Assert.Equal("受け取り結果", notice.TitleText.text);
            // The claimed count is shown in yellow, with the server's message on the next line.
            Assert.Equal("プレゼントを<color=yellow>2件</color>受け取りました。" + Environment.NewLine + "上限に達したものは残っています。", notice.DetailText.text);
            Assert.Equal(0, presentBox.UIScrollViewController.ContentCount);
            Assert.True(presentBox.NotExistPanel.activeSelf);
            Assert.False(presentBox.ExistPanel.activeSelf);
            // With no gifts left, the empty panel shows, the list panel hides and claim-all turns
            // off.
            Assert.False(presentBox.GetMultiButton.enabled);
            Assert.Equal(15, GlobalObject.Instance.UserInfo.FreeDiamond);
        }
    }
}

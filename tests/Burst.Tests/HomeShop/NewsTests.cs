/*
 * Checks the news list's read state. OpenNews signs a player in, adds the news manager and waits
 * until both items are listed. The tests then open one item or read all. They check the unread
 * ids, each row's read marker after its date, the read-all button and the detail body.
 */
using System;
using System.Linq;
using Burst.Shared.Dto.User;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Burst.Tests.HomeShop
{
    public class NewsTests : IDisposable
    {
        public void Dispose()
        {
            HomeShopHost.End();
        }

        private static UINewsManager OpenNews()
        {
            HomeShopHost.StartSignedIn(new UserInfoDto { Uid = 9 });
            var news = new GameObject("UINewsManager").AddComponent<UINewsManager>();
            // Waits until both items from the server are listed. One more frame follows so the
            // rows settle before the test touches them.
            Assert.True(Player.RunUntil(() => news.UIScrollViewController.ContentCount == 2, 10), "no news listed");
            Player.Step();
            return news;
        }

        /// <summary>Opening an unread item marks it read, takes it off the unread ids and shows it.</summary>
        [Fact]
        public void OpenedItemIsReadAndShown()
        {
            var news = OpenNews();
            // Only item 1 starts unread, so read-all is on.
            Assert.Equal(new[] { 1 }, news.UnreadNewsIds.ToArray());
            Assert.True(news.ReadAllButton.interactable);
            var row = UnityEngine.Object.FindObjectsOfType<UINewsPrefabController>().Single(x => x.NormalTitleText.text == "メンテナンスのお知らせ");
            // An unread row ends its date text with a yellow unread marker. A read row ends with a
            // white read marker.
            Assert.EndsWith("<color=yellow>(未読)</color>", row.NormalDateText.text);

            row.Button.onClick.Invoke();

            Assert.True(Player.RunUntil(() => news.UnreadNewsIds.Count == 0, 10), "not read");
            Assert.Equal("2000 年 03 月 05 日 09:30 配信 <color=white>(既読)</color>", row.NormalDateText.text);
            // With no unread ids left, read-all turns off.
            Assert.False(news.ReadAllButton.interactable);
            Assert.Equal("本文", news.NewsDetailPrefabController.BodyText.text);
            Assert.Empty(Player.Exceptions);
        }

        /// <summary>Reading all marks every row read and confirms it.</summary>
        [Fact]
        public void ReadAllMarksEveryRowRead()
        {
            var news = OpenNews();

            news.ReadAllButton.onClick.Invoke();

            var notice = NoticeManager.Instance.NoticeShortController;
            Assert.True(Player.RunUntil(() => notice.gameObject.activeSelf, 10), "no notice");
            Assert.Equal("一括開封完了", notice.TitleText.text);
            // Both the unread ids and every row's marker are checked after the confirming notice.
            Assert.Empty(news.UnreadNewsIds);
            Assert.All(UnityEngine.Object.FindObjectsOfType<UINewsPrefabController>(), x => Assert.EndsWith("(既読)</color>", x.NormalDateText.text));
        }
    }
}
